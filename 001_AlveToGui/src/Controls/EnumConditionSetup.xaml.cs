using System.Windows;
using System.Windows.Controls;


namespace AlveTo.Gui.Controls {
    /// <summary>
    /// Interaction logic for EnumConditionSetup.xaml
    /// </summary>
    public partial class EnumConditionSetup : UserControl {
        /// <summary>
        /// The constructor only loads the XAML-defined content.
        /// </summary>
        public EnumConditionSetup() {
            InitializeComponent();
        }
    }
}

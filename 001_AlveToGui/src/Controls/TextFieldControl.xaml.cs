using System.Windows;
using System.Windows.Controls;

namespace AlveTo.Gui.Controls {
    /// <summary>
    /// Interaction logic for TextFieldControl.xaml
    /// </summary>
    public partial class TextFieldControl : UserControl {
        /// <summary>
        /// These wrappers only call GetValue and SetValue. Bindings and styles bypass them, so
        /// extra logic here would not always run.
        /// </summary>
        public string Label {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Defaults to null, not an empty string, because its metadata default is null.
        /// </summary>
        public string TextValue {
            get { return (string)GetValue(TextValueProperty); }
            set { SetValue(TextValueProperty, value); }
        }

        public TextFieldControl() {
            InitializeComponent();
        }

        // Using a DependencyProperty as the backing store for Label.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(name: "Label", propertyType: typeof(string), ownerType: typeof(TextFieldControl), typeMetadata: new PropertyMetadata(null));

        // Using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextValueProperty = DependencyProperty.Register(name: "TextValue", propertyType: typeof(string), ownerType: typeof(TextFieldControl), typeMetadata: new PropertyMetadata(null));
    }
}

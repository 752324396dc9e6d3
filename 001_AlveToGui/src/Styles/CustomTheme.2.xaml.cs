using HandyControl.Themes;
using System;
using System.Windows;
using System.Windows.Media;

namespace AlveTo.Gui.Styles
{
    public partial class CustomTheme : ResourceDictionary
    {
        private static CustomTheme _current;

        private readonly ResourceDictionary _darkResources;
        private readonly ResourceDictionary _lightResources;


        /// <summary>
        /// Keeps its default until the first system theme change arrives; only Dark selects the
        /// dark overrides.
        /// </summary>
        private ApplicationTheme _currentTheme;


        /// <summary>
        /// Set-once: the setter throws once a value exists, and the constructor registers only the
        /// first instance built, so later instances never replace it.
        /// </summary>
        public static CustomTheme Current
        {
            get => _current;
            set
            {
                if (_current != null)
                {
                    throw new InvalidOperationException("Current cannot be changed after it's set.");
                }

                _current = value;
            }
        }


        public CustomTheme()
        {
            if (_current == null)
            {
                _current = this;
            }

            InitializeComponent();

            _darkResources = new ResourceDictionary()
            {
                Source = HandyControl.Tools.ApplicationHelper.GetAbsoluteUri(
                    System.Reflection.Assembly.GetExecutingAssembly().FullName,
                    "Styles/Overrides/Dark.xaml")
            };

            _lightResources = new ResourceDictionary()
            {
                Source = HandyControl.Tools.ApplicationHelper.GetAbsoluteUri(
                    System.Reflection.Assembly.GetExecutingAssembly().FullName,
                    "Styles/Overrides/Default.xaml")
            };

            ThemeManager.Current.SystemThemeChanged += Current_SystemThemeChanged;

            UpdateTheme();
        }


        private void UpdateTheme()
        {
            // Cleared first so exactly one override dictionary is merged at a time; both
            // dictionaries are built once in the constructor and reused.
            MergedDictionaries.Clear();

            if (_currentTheme == ApplicationTheme.Dark)
            {
                MergedDictionaries.Add(_darkResources);
            }
            else
            {
                MergedDictionaries.Add(_lightResources);

            }

            var Resources = new ResourceDictionary();
            Resources.Add("LightDangerColor", Color.FromRgb(255,255,1));
            MergedDictionaries.Add(Resources);
        }

        private void Current_SystemThemeChanged(object sender, HandyControl.Data.FunctionEventArgs<ThemeManager.SystemTheme> e)
        {
            _currentTheme = e.Info.CurrentTheme;

            UpdateTheme();
        }
    }
}

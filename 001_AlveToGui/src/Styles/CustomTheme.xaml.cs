/*
 * Resource dictionary that merges exactly one of two override dictionaries, dark or default, and
 * swaps them when HandyControl reports a system theme change. The first instance built becomes the
 * static Current. Both override dictionaries are loaded once in the constructor, and UpdateTheme
 * only swaps which one is merged.
 */
using System;
using System.Reflection;
using System.Windows;
using HandyControl.Data;
using HandyControl.Themes;
using HandyControl.Tools;

namespace AlveTo.Gui.Styles
{
    public partial class CustomTheme
    {
        private static CustomTheme current;
        private ResourceDictionary darkResources;
        private ResourceDictionary lightResources;
        /// <summary>
        /// Keeps its default until the first system theme change arrives; only Dark selects the
        /// dark overrides.
        /// </summary>
        private ApplicationTheme currentTheme;

        /// <summary>
        /// Set-once: the setter throws once a value exists, and the constructor registers only the
        /// first instance built, so later instances never replace it.
        /// </summary>
        public static CustomTheme Current
        {
            get => current;
            set
            {
                if (current != null)
                    throw new InvalidOperationException("Current cannot be changed after it's set.");

                current = value;
            }
        }

        public CustomTheme()
        {
            // Registers directly through the field, so this path never throws. Only the first
            // instance becomes Current.
            if (current == null)
                current = this;

            // Loads the XAML content before the override dictionaries are created and merged.
            InitializeComponent();

            darkResources = new ResourceDictionary { Source = ApplicationHelper.GetAbsoluteUri(Assembly.GetExecutingAssembly().FullName, "Styles/Overrides/Dark.xaml") };
            lightResources = new ResourceDictionary { Source = ApplicationHelper.GetAbsoluteUri(Assembly.GetExecutingAssembly().FullName, "Styles/Overrides/Default.xaml") };

            // The handler stays subscribed to the static ThemeManager for the life of the process.
            ThemeManager.Current.SystemThemeChanged += Current_SystemThemeChanged;
            
            // Applies the override for the default currentTheme straight away, so one override
            // dictionary is always merged from the start.
            UpdateTheme();
        }

        private void UpdateTheme()
        {
            // Cleared first so exactly one override dictionary is merged at a time; both
            // dictionaries are built once in the constructor and reused.
            MergedDictionaries.Clear();

            if (currentTheme == ApplicationTheme.Dark)
            {
                MergedDictionaries.Add(darkResources);
            }
            else
            {
                MergedDictionaries.Add(lightResources);
            }
        }

        private void Current_SystemThemeChanged(object sender, FunctionEventArgs<ThemeManager.SystemTheme> e)
        {
            // Only the theme reported by the event is stored; the change takes effect through
            // UpdateTheme.
            currentTheme = e.Info.CurrentTheme;
            UpdateTheme();
        }
    }
}

/*
 * Supplies the fixed, bindable list of HandyControl themes, Dark and Light, each wrapped with
 * localized display text. The static constructor creates the list once. GetTheme finds the wrapper
 * for a theme value, or returns null if that theme is not listed. Each wrapper listens to the
 * localization provider and re-announces Text whenever the provider changes, so theme names are
 * shown in the current language.
 */
using System.Collections.ObjectModel;
using HandyControl.Themes;
using AlveTo.Gui.Annotations;
using AlveTo.Gui.Models;
using AlveTo.Gui.Properties.Langs;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlveTo.Gui.ViewModels.Lists
{
    public class ApplicationThemeList
    {
        public static ObservableCollection<ApplicationThemeTextWrapper> ThemeList { get; }


        static ApplicationThemeList()
        {
            ThemeList = new ObservableCollection<ApplicationThemeTextWrapper>()
            {
                new ApplicationThemeTextWrapper(ApplicationTheme.Dark),
                new ApplicationThemeTextWrapper(ApplicationTheme.Light)
            };
        }


        public static ApplicationThemeTextWrapper GetTheme(ApplicationTheme theme)
        {
            foreach (var wrap in ThemeList)
            {
                if (wrap.Value == theme)
                {
                    return wrap;
                }
            }

            return null;
        }
    }

    public class ApplicationThemeTextWrapper : INotifyPropertyChanged
    {
        public ApplicationTheme Value { get; }

        /// <summary>
        /// The lookup key is "Theme" plus the enum name, for example "ThemeDark".
        /// </summary>
        public string Text
        {
            get { return LangProvider.GetLang("Theme" + Value); }
        }


        public ApplicationThemeTextWrapper(ApplicationTheme value)
        {
            Value = value;

            // Any property change on the shared provider is treated as a possible language change,
            // so Text is re-announced for each one.
            LangProvider.Instance.PropertyChanged += (sender, args) => { OnPropertyChanged(nameof(Text)); };
        }


        public event PropertyChangedEventHandler PropertyChanged;


        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

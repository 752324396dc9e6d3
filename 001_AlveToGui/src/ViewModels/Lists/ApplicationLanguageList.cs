/*
 * Supplies the fixed, bindable list of interface languages, each wrapped with display text taken
 * from the localization provider. The static constructor builds the list once, with two entries.
 * GetLanguage finds the wrapper for a given language value. Each wrapper raises a change for Text
 * whenever the provider reports any property change, so bound labels refresh after the interface
 * language switches.
 */
using AlveTo.Gui.Models;
using AlveTo.Gui.Properties.Langs;
using System.Collections.ObjectModel;
using AlveTo.Gui.Annotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlveTo.Gui.ViewModels.Lists
{
    public class ApplicationLanguageList
    {
        public static ObservableCollection<ApplicationLanguageTextWrapper> LanguageList { get; }


        static ApplicationLanguageList()
        {
            LanguageList = new ObservableCollection<ApplicationLanguageTextWrapper>()
            {
                new ApplicationLanguageTextWrapper(ApplicationLanguage.Russian),
                new ApplicationLanguageTextWrapper(ApplicationLanguage.English)
            };
        }


        /// <summary>
        /// Linear search by value. It returns null for a language that is not among the listed
        /// entries.
        /// </summary>
        public static ApplicationLanguageTextWrapper GetLanguage(ApplicationLanguage language)
        {
            foreach (var wrap in LanguageList)
            {
                if (wrap.Value == language)
                {
                    return wrap;
                }
            }

            return null;
        }
    }

    public class ApplicationLanguageTextWrapper : INotifyPropertyChanged
    {
        public ApplicationLanguage Value { get; }

        /// <summary>
        /// The lookup key is "Language" plus the enum name, for example "LanguageEnglish".
        /// </summary>
        public string Text => LangProvider.GetLang("Language" + Value);


        public ApplicationLanguageTextWrapper(ApplicationLanguage value)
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

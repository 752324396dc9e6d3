/*
 * Lists the names of the HandyControl ApplicationTheme enum members as strings, filled once in the
 * constructor.
 */
using System;
using System.Collections.Generic;

using HandyControl.Themes;

namespace AlveTo.Gui.ViewModels
{
    public class ApplicationThemeListViewModel
    {
        public List<string> ThemeList { get; }

        public ApplicationThemeListViewModel()
        {
            // Enum.GetNames orders the names by their underlying values, not by declaration.
            ThemeList = new List<string>(Enum.GetNames(typeof(ApplicationTheme)));
        }
    }
}

// Stand-in for the HandyControls package (the HandyControl fork with the HandyControl.Themes types;
// not served here): only the members the GUI uses, in that package's form, each doing the plain WPF
// work it can. Used when the GUI is built off Windows.
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]
[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Themes")]
[assembly: XmlnsPrefix("https://handyorg.github.io/handycontrol", "hc")]

namespace HandyControl.Controls
{
    /// <summary>A HandyControl window is a WPF window.</summary>
    public class Window : System.Windows.Window
    {
    }

    /// <summary>Shows WPF's message box on the UI thread.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption = null, MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return Application.Current.Dispatcher.Invoke(() =>
                System.Windows.MessageBox.Show(messageBoxText, caption ?? string.Empty, button, icon, defaultResult));
        }

        public static MessageBoxResult Show(System.Windows.Window owner, string messageBoxText, string caption = null,
            MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return Application.Current.Dispatcher.Invoke(() =>
                System.Windows.MessageBox.Show(owner, messageBoxText, caption ?? string.Empty, button, icon, defaultResult));
        }
    }
}

namespace HandyControl.Themes
{
    public enum ApplicationTheme
    {
        Light,
        Dark
    }

    /// <summary>Holds the theme the application asked for.</summary>
    public class ThemeManager
    {
        public static ThemeManager Current { get; } = new ThemeManager();

        public ApplicationTheme ApplicationTheme { get; set; }

        /// <summary>The stand-in does not watch the system theme, so this is never raised.</summary>
        public event EventHandler<HandyControl.Data.FunctionEventArgs<SystemTheme>> SystemThemeChanged
        {
            add { }
            remove { }
        }

        public class SystemTheme
        {
            public ApplicationTheme CurrentTheme { get; set; }
        }
    }

    /// <summary>The theme dictionaries App.xaml merges; the stand-in has no styles to give.</summary>
    public class ThemeResources : ResourceDictionary
    {
    }

    public class Theme : ResourceDictionary
    {
    }
}

namespace HandyControl.Data
{
    /// <summary>Routed event arguments that carry one value.</summary>
    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(T info)
        {
            Info = info;
        }

        public T Info { get; set; }
    }
}

namespace HandyControl.Tools
{
    public static class ApplicationHelper
    {
        /// <summary>The pack URI of a resource in the named assembly.</summary>
        public static Uri GetAbsoluteUri(string assemblyName, string path)
        {
            return new Uri($"pack://application:,,,/{assemblyName};component/{path}", UriKind.Absolute);
        }
    }

    public class ConfigHelper
    {
        public static ConfigHelper Instance { get; } = new ConfigHelper();

        public XmlLanguage Lang { get; set; }

        public void SetLang(string lang)
        {
            Lang = XmlLanguage.GetLanguage(lang);
        }
    }

    public static class ResourceHelper
    {
        /// <summary>Finds an application resource by key.</summary>
        public static T GetResource<T>(string key)
        {
            return Application.Current?.TryFindResource(key) is T resource ? resource : default;
        }
    }
}

namespace HandyControl.Tools.Extension
{
    /// <summary>Binds one-way to the property named by Key on Source.</summary>
    public class LangExtension : MarkupExtension
    {
        public object Source { get; set; }

        public object Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new Binding(Key as string) { Source = Source, Mode = BindingMode.OneWay }.ProvideValue(serviceProvider);
        }
    }
}

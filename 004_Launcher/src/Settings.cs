using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Launcher
{
    public class Settings
    {
        public const string WC3Section = "WC3";
        public const string WESection = "WE";
        public const string LuaSection = "Lua";
        public const string UJAPISection = "UjAPI";

        // The config file, beside the program unless set otherwise
        public static string ConfigPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UjAPILauncher.ini");

        // Every key the launcher reads, with its default
        internal static readonly Dictionary<string, Dictionary<string, object>> Defaults = new Dictionary<string, Dictionary<string, object>>
        {
            { WC3Section, new Dictionary<string, object> { { "InstallPath", "" }, { "LaunchArgs", "" }, { "IsMultiWindow", false }, { "IsLoadLibrary", true }, { "IsDevMode", false } } },
            { WESection, new Dictionary<string, object> { { "InstallPath", "" }, { "LaunchArgs", "" }, { "IsLoadLibrary", true }, { "IsDevMode", false } } },
            { LuaSection, new Dictionary<string, object> { { "IsLoadLibrary", false }, { "IsDevMode", false }, { "IsConsole", false }, { "IsNoWarnings", false } } },
            { UJAPISection, new Dictionary<string, object> { { "CheckForUpdates", false }, { "IsHideToTray", false } } },
        };

        public string Command { get; set; }
        public IntPtr ExeHandle { get; set; }
        public Dictionary<string, object> WC3Settings { get; private set; }
        public Dictionary<string, object> WESettings { get; private set; }
        public Dictionary<string, object> LuaSettings { get; private set; }
        public Dictionary<string, object> LauncherSettings { get; private set; }

        private Config m_Config;

        public Settings()
        {
            bool isNew = !File.Exists(ConfigPath);
            RefreshWC3Section();
            RefreshWESection();
            RefreshLuaSettings();
            LauncherSettings = m_Config.Section(UJAPISection);
            if (isNew)
                SaveConfig();
        }

        public Settings(Settings other)
        {
            Command = other.Command;
            ExeHandle = other.ExeHandle;
            m_Config = other.m_Config;
            WC3Settings = new Dictionary<string, object>(other.WC3Settings);
            WESettings = new Dictionary<string, object>(other.WESettings);
            LuaSettings = new Dictionary<string, object>(other.LuaSettings);
            LauncherSettings = new Dictionary<string, object>(other.LauncherSettings);
        }

        public Config LoadConfig()
        {
            m_Config = new Config(ConfigPath);
            return m_Config;
        }

        public void SaveConfig()
        {
            m_Config.Save(ConfigPath);
            LauncherSettings = m_Config.Section(UJAPISection);
        }

        public void RefreshWC3Section() => WC3Settings = LoadConfig().Section(WC3Section);
        public void RefreshWESection() => WESettings = LoadConfig().Section(WESection);
        public void RefreshLuaSettings() => LuaSettings = LoadConfig().Section(LuaSection);
    }

    // The config file: [Section] lines followed by Key=Value lines
    public class Config
    {
        private readonly Dictionary<string, Dictionary<string, string>> m_Sections = new Dictionary<string, Dictionary<string, string>>();

        public Config(string path)
        {
            foreach (var section in Settings.Defaults)
                m_Sections[section.Key] = section.Value.ToDictionary(pair => pair.Key, pair => pair.Value.ToString());

            Dictionary<string, string> current = null;
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    string name = text.Substring(1, text.Length - 2);
                    if (!m_Sections.TryGetValue(name, out current))
                        m_Sections[name] = current = new Dictionary<string, string>();
                }
                else if (current != null && text.Contains("="))
                    current[text.Substring(0, text.IndexOf('=')).Trim()] = text.Substring(text.IndexOf('=') + 1).Trim();
            }
        }

        public T GetSetting<T>(string section, string key, T def)
        {
            if (m_Sections.TryGetValue(section, out var values) && values.TryGetValue(key, out string value))
            {
                try { return (T)Convert.ChangeType(value, typeof(T)); }
                catch (FormatException) { }
            }
            return def;
        }

        public void SetSetting<T>(string section, string key, T value)
        {
            if (!m_Sections.ContainsKey(section))
                m_Sections[section] = new Dictionary<string, string>();
            m_Sections[section][key] = Convert.ToString(value);
        }

        // A section's values, typed as their defaults
        internal Dictionary<string, object> Section(string section)
        {
            return Settings.Defaults[section].ToDictionary(pair => pair.Key, pair => pair.Value is bool
                ? GetSetting(section, pair.Key, (bool)pair.Value)
                : (object)GetSetting(section, pair.Key, (string)pair.Value));
        }

        internal void Save(string path)
        {
            StringBuilder text = new StringBuilder();
            foreach (var section in m_Sections)
            {
                text.AppendLine($"[{section.Key}]");
                foreach (var value in section.Value)
                    text.AppendLine($"{value.Key}={value.Value}");
            }
            File.WriteAllText(path, text.ToString());
        }
    }
}

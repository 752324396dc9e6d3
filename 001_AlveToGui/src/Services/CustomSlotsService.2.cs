/*
 * Loads the custom slot preset picked in settings from a file on disk. It returns null when the
 * feature is off, when the "-" entry is chosen or when the file cannot be parsed. SettingsService
 * passes GetSlotsPreset to the slot feature, so the file is read again on every call.
 */
using AlveTo.Connector.Models.Slots;
using NLog;
using System;
using System.IO;
using System.Windows;

namespace AlveTo.Gui.Services
{
    public class CustomSlotsService
    {
        static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public CustomSlotsPreset GetSlotsPreset()
        {
            if (!App.Current.SettingsService.CustomSlotsDataConfigurationModel.IsEnabled)
                return null;

            return GetSlotsPreset(App.Current.SettingsService.CustomSlotsDataConfigurationModel.SelectedPreset);
        }

        public CustomSlotsPreset GetSlotsPreset(string presetName)
        {
            // "-" means no preset; any other name is used as the file path.
            if (presetName == "-")
                return null;


            return TryReadPreset(presetName);
        }
      
        private CustomSlotsPreset TryReadPreset(string fullPath)
        {
            try
            {
                var bytes = File.ReadAllBytes(fullPath);

                if (!(CustomSlotsPreset.Initialize(bytes) is CustomSlotsPreset slotPreset))
                    throw new InvalidOperationException("the structure is corrupted");

                return slotPreset;
            }
            catch (Exception err)
            {
                // Any failure is logged, shown in an error dialog and flushed before null is
                // returned.
                log.Error(err);
                MessageBox.Show(err.GetBaseException().Message, "Unsupported slot file format", MessageBoxButton.OK, MessageBoxImage.Error);
                LogManager.Flush();
                return null;
            }
        }
    }
}

using AlveTo.Gui.Commands;
using AlveTo.Gui.Exceptions;
using AlveTo.Gui.Models.Settings;
using AlveTo.Gui.ViewModels.CustomSlots;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Windows;
using System.Windows.Input;
using HandyControl.Controls;
using AlveTo.Gui.Services;
using System.ComponentModel;

namespace AlveTo.Gui.ViewModels
{
    /// <summary>
    /// Owns the three settings editors and tracks whether any of them has unsaved edits.
    /// </summary>
    internal class SettingsWindowViewModel
        : ReactiveObject
    {
        public GeneralConfigurationViewModel GeneralConfiguration { get; }

        public GameLauncherConfigurationViewModel GameLauncherConfiguration { get; }

        public CustomSlotsConfigurationViewModel CustomSlotsConfigurationViewModel { get; }

        [Reactive]
        public int SelectedIndex { get; set; }

        [Reactive]
        public bool IsChanged { get; set; }

        public ICommand ReloadConnectorCommand { get; }

        public SettingsWindowViewModel()
        {
            ReloadConnectorCommand = new ReloadConnectorCommand();

            // Without a settings service the editors stay null, and ApplySettings would then fail
            // on them.
            if (App.Current?.SettingsService != null)
            {
                GeneralConfiguration = new GeneralConfigurationViewModel(App.Current.SettingsService.GeneralConfigurationModel);
                GameLauncherConfiguration = new GameLauncherConfigurationViewModel(App.Current.SettingsService.GameLauncherConfiguration);
                CustomSlotsConfigurationViewModel = new CustomSlotsConfigurationViewModel(App.Current.SettingsService.CustomSlotsDataConfigurationModel);

                GeneralConfiguration.DeepPropertyChanged += GeneralConfiguration_DeepPropertyChanged;
                GameLauncherConfiguration.DeepPropertyChanged += GeneralConfiguration_DeepPropertyChanged;
                CustomSlotsConfigurationViewModel.DeepPropertyChanged += GeneralConfiguration_DeepPropertyChanged;
            }

            // Reset after wiring so that values loaded during construction do not count as edits.
            IsChanged = false;
        }

        private void GeneralConfiguration_DeepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsChanged = true;
        }

        /// <summary>
        /// Builds all three configurations before assigning any, so a validation error leaves the
        /// stored settings untouched.
        /// </summary>
        public void ApplySettings()
        {
            try
            {
                GeneralConfigurationModel generalConfiguration = null;
                GameLauncherConfigurationModel gameLauncherConfigurationModel = null;
                CustomSlotsDataConfigurationModel customSlotsDataConfigurationModel = null;

                try
                {
                    generalConfiguration = (GeneralConfigurationModel)GeneralConfiguration.BuildConfiguration();
                }
                catch (InvalidSettingsException)
                {
                    // Switches to the tab holding the invalid field, then rethrows so the outer
                    // handler shows the message.
                    SelectedIndex = 0;
                    throw;
                }

                try
                {
                    gameLauncherConfigurationModel = (GameLauncherConfigurationModel)GameLauncherConfiguration.BuildConfiguration();
                }
                catch (InvalidSettingsException)
                {
                    SelectedIndex = 1;
                    throw;
                }

                try
                {
                    customSlotsDataConfigurationModel = (CustomSlotsDataConfigurationModel)CustomSlotsConfigurationViewModel.BuildConfiguration();
                }
                catch (InvalidSettingsException)
                {
                    SelectedIndex = 2;
                    throw;
                }

                App.Current.SettingsService.GeneralConfigurationModel = generalConfiguration;
                App.Current.SettingsService.GameLauncherConfiguration = gameLauncherConfigurationModel;
                App.Current.SettingsService.CustomSlotsDataConfigurationModel = customSlotsDataConfigurationModel;
                // Assigned models only take effect after UpdateSettings, which lets listeners such
                // as the launch list refresh.
                App.Current.UpdateSettings();

                // Cleared only after a full save; a validation failure keeps the changed flag set.
                IsChanged = false;
                
            }
            catch (InvalidSettingsException e)
            {
                HandyControl.Controls.MessageBox.Show(e.Message, "Ошибка в заполнении настроек");
            }
        }
    }
}

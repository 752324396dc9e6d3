/*
 * Backs the settings window by wrapping the three configuration sections held by the app's
 * settings service in their own view models. It tracks whether any of them changed and writes all
 * of them back on apply. Each section's DeepPropertyChanged event sets IsChanged. ApplySettings
 * builds the three models in tab order, and only when every build succeeds does it assign them to
 * the settings service and call UpdateSettings. SelectedIndex is the tab index that is moved to
 * the first section that fails validation.
 */
using System.ComponentModel;
using System.Windows.Input;
using HandyControl.Controls;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using AlveTo.Gui.Commands;
using AlveTo.Gui.Exceptions;
using AlveTo.Gui.Models.Settings;
using AlveTo.Gui.Models.Settings.CustomSlots;
using AlveTo.Gui.Properties.Langs;
using AlveTo.Gui.ViewModels.CustomSlots;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace AlveTo.Gui.ViewModels
{
    internal class SettingsWindowViewModel : ReactiveObject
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
            // With no App or settings service, the three section properties stay null and no
            // change tracking is wired up.
            if (App.Current?.SettingsService != null)
            {
                GeneralConfiguration = new GeneralConfigurationViewModel(App.Current.SettingsService.GeneralConfigurationModel);
                GameLauncherConfiguration = new GameLauncherConfigurationViewModel(App.Current.SettingsService.GameLauncherConfiguration);
                CustomSlotsConfigurationViewModel = new CustomSlotsConfigurationViewModel(App.Current.SettingsService.CustomSlotsDataConfigurationModel);

                // One handler serves all three sections, so an edit nested anywhere inside any of
                // them marks the window as changed.
                GeneralConfiguration.DeepPropertyChanged += GeneralConfiguration_DeepPropertyChanged;
                GameLauncherConfiguration.DeepPropertyChanged += GeneralConfiguration_DeepPropertyChanged;
                CustomSlotsConfigurationViewModel.DeepPropertyChanged += GeneralConfiguration_DeepPropertyChanged;
            }

            // Starts unchanged; only events raised after the handlers are attached can set
            // IsChanged.
            IsChanged = false;
        }

        private void GeneralConfiguration_DeepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsChanged = true;
        }

        /// <summary>
        /// Sections are built in tab order. The first one that throws InvalidSettingsException
        /// switches to its tab, later sections go unchecked, nothing is written to the service, and
        /// false is returned so the window stays open.
        /// </summary>
        public bool ApplySettings()
        {
            // The outer catch receives the exception rethrown by whichever section failed, so the
            // error handling lives in one place.
            try
            {
                GeneralConfigurationModel generalConfigurationModel;
                GameLauncherConfigurationModel gameLauncherConfigurationModel;
                CustomSlotsDataConfigurationModel customSlotsDataConfigurationModel;
                
                try
                {
                    generalConfigurationModel = (GeneralConfigurationModel)GeneralConfiguration.BuildConfiguration();
                }
                catch (InvalidSettingsException)
                {
                    // Index 0 is the general tab, and 1 and 2 below are the launcher and
                    // custom-slot tabs. The rethrow stops the later sections from being built.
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

                // These assignments run only after all three builds succeed, so the service never
                // receives a partial set. UpdateSettings then applies the new set, and IsChanged
                // is cleared.
                App.Current.SettingsService.GeneralConfigurationModel = generalConfigurationModel;
                App.Current.SettingsService.GameLauncherConfiguration = gameLauncherConfigurationModel;
                App.Current.SettingsService.CustomSlotsDataConfigurationModel = customSlotsDataConfigurationModel;
                App.Current.UpdateSettings();
                IsChanged = false;
                return true;
            }
            catch (InvalidSettingsException ex)
            {
                // Shows the message of the exception thrown by the section that failed.
                MessageBox.Show(ex.Message, "Ошибка в заполнении настроек");
                return false;
            }
        }
    }
}

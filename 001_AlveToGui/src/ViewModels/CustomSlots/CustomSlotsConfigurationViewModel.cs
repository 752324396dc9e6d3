/*
 * Holds the ordered list of preset editors for custom slots. The list is loaded from a
 * CustomSlotsDataConfigurationModel, and BuildConfiguration builds a new one from it. Commands
 * create, remove and reorder presets, and reordering acts on SelectedConfiguration. CanUpMove and
 * CanDownMove are worked out again whenever the selection or the collection changes, so the move
 * flags follow the selected preset's position. Building stops at the first invalid preset and
 * selects it before passing the exception on.
 */
using AlveTo.Gui.Commands;
using AlveTo.Gui.Models.Settings;
using AlveTo.Gui.Models.Settings.CustomSlots;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Interfaces;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AlveTo.Gui.ViewModels.CustomSlots
{
    class CustomSlotsConfigurationViewModel : DeepPropertyChangedNotifier, IConfigurationHolder
    {
        public ObservableCollection<PresetSetupViewModel> Presets { get; }

        [Reactive, DeepIgnoreUpdate] public PresetSetupViewModel SelectedConfiguration { get; set; }
        
        public ICommand CreatePresetCommand { get; }
        public ICommand RemovePresetCommand { get; }

        public ICommand MoveUpCommand { get; }
        [Reactive] public bool CanUpMove { get; set; }
        public ICommand MoveDownCommand { get; }
        [Reactive] public bool CanDownMove { get; set; }

        public CustomSlotsConfigurationViewModel(CustomSlotsDataConfigurationModel customSlotsData)
        {
            Presets = new ObservableCollection<PresetSetupViewModel>();
            EnforcePropertyChanged(nameof(Presets));

            customSlotsData.Presets.ForEach((preset) =>
            {
                Presets.Add(new PresetSetupViewModel(preset));
            });

            CreatePresetCommand = new ActionDelegateCommand(CreatePreset);
            MoveUpCommand = new ActionDelegateCommand(MoveUp);
            MoveDownCommand = new ActionDelegateCommand(MoveDown);
            RemovePresetCommand = new ActionDelegateCommand<PresetSetupViewModel>(RemovePreset);

            PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == nameof(SelectedConfiguration))
                {
                    UpdateEnableButtons();
                }
            };

            // Insert, Remove and Move all raise CollectionChanged, so the flags also update after
            // each reorder without a separate call.
            Presets.CollectionChanged += (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args) =>
            {
                UpdateEnableButtons();
            };
        }

        public void CreatePreset()
        {
            // New presets go to the top of the list, at index 0, not at the end.
            Presets.Insert(0, new PresetSetupViewModel());
        }

        public void RemovePreset(PresetSetupViewModel preset)
        {
            // Removing a preset that is not in the list does nothing. The selection is not cleared
            // here.
            Presets.Remove(preset);
        }

        public void MoveUp()
        {
            if (SelectedConfiguration is null) return;
            int selected = Presets.IndexOf(SelectedConfiguration);
            // If the selection is already first (index 0), or is not found (IndexOf gives -1),
            // nothing moves.
            if (selected - 1 < 0) return;
            Presets.Move(selected, selected - 1);
        }

        public void MoveDown()
        {
            if (SelectedConfiguration is null) return;
            int selected = Presets.IndexOf(SelectedConfiguration);
            // With three presets and the last one selected, 2 + 1 >= 3, so nothing moves.
            if (selected + 1 >= Presets.Count) return;
            Presets.Move(selected, selected + 1);
        }

        private void UpdateEnableButtons()
        {
            // CanUpMove is true only when the selection sits below the first slot. CanDownMove is
            // true when a later preset follows it.
            CanUpMove = SelectedConfiguration != null && Presets.IndexOf(SelectedConfiguration) > 0;
            CanDownMove = (SelectedConfiguration != null && Presets.IndexOf(SelectedConfiguration) + 1 < Presets.Count);
        }

        public object BuildConfiguration()
        {
            List<PresetModel> presets = new List<PresetModel>();
            foreach (var preset in Presets)
            {
                try
                {
                    presets.Add((PresetModel)preset.BuildConfiguration());
                }
                catch (Exceptions.InvalidSettingsException)
                {
                    // Selects the failing preset, then rethrows with throw; so the original
                    // exception and stack stay intact and that preset stays selected. Presets
                    // built before it are thrown away.
                    SelectedConfiguration = preset;
                    throw;
                }
            }
            return new CustomSlotsDataConfigurationModel()
            {
                Presets = presets
            };
        }
    }
}

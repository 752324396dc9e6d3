using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using AlveTo.Gui.Services;
using AlveTo.Gui.Services.Interfaces;

namespace AlveTo.Gui.ViewModels.CustomSlots {
    /// <summary>
    /// Base for variable source editors. Prefix is always stored upper-cased.
    /// </summary>
    internal abstract class VariableSourceViewModel : DeepPropertyChangedNotifier, IConfigurationHolder {
        private string _prefix;

        public abstract VariableResolversEnum Type { get; }

        public abstract object BuildConfiguration();

        public string Prefix {
            get => _prefix;
            // Upper-casing makes "abc" and "ABC" the same prefix for the duplicate check; a saved
            // source may have no prefix (null), which the preset's check reports.
            set => this.RaiseAndSetIfChanged(ref _prefix, value?.ToUpper());
        }
    }
}

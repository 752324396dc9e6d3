/*
 * Edits a variable source that reads from a URL, and builds its WebVariableSourceModel. Two
 * streams track Url: one keeps Description as "URL: " followed by the URL, the other keeps
 * ErrorString. ErrorString is null when the text parses as a Uri and holds an error message
 * otherwise. The model constructor copies Url and Prefix after these streams are set up, so both
 * derived properties follow the loaded values.
 */
using AlveTo.Connector.Features;
using AlveTo.Gui.Models.Settings;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive.Linq;
using ReactiveUI;
using DynamicData.Binding;
using AlveTo.Gui.Models.Settings.CustomSlots;
using AlveTo.Connector.Features.CustomSlotDataVariableResolver;
using AlveTo.Gui.Services.Interfaces;


namespace AlveTo.Gui.ViewModels.CustomSlots
{
    internal class WebVariableSourceViewModel : VariableSourceViewModel, IErrorHolder
    {
        private readonly string _errorBinding;
        private readonly string _errorUrlNotValid;


        [Reactive] public string Url { get; set; }
        public override VariableResolversEnum Type => VariableResolversEnum.Web;

        [ObservableAsProperty] public string Description { get; }

        [ObservableAsProperty] public string ErrorString { get; }


        public WebVariableSourceViewModel()
        {
            this.WhenValueChanged(vm => vm.Url).Select(t => "URL: " + t).ToPropertyEx(this, x => x.Description);

            // Only parsing is checked. A null URL or a relative one such as "page" throws, gives
            // the error text, and marks the source as invalid. Null means no error.
            this.WhenValueChanged(vm => vm.Url).Select(t =>
            {
                try
                {
                    new Uri(t);
                }
                catch (Exception)
                {
                    return "URL некорректен";
                }

                return null;
            }).ToPropertyEx(this, x => x.ErrorString);
        }

        public WebVariableSourceViewModel(WebVariableSourceModel webVariableSource) : this()
        {
            Url = webVariableSource.Url;
            Prefix = webVariableSource.Prefix;
        }

        public override object BuildConfiguration()
        {
            return new WebVariableSourceModel() {Prefix = Prefix, Url = Url};
        }
    }
}

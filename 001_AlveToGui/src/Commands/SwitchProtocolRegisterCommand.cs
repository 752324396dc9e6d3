/*
 * Toggles the custom protocol registration: a true parameter unregisters and anything else
 * registers, and the view model flag changes only when the service call reports success.
 */
using AlveTo.Gui.ViewModels;
using AlveTo.Gui.Services;

namespace AlveTo.Gui.Commands {
    class SwitchProtocolRegisterCommand : CommandBase {
        GeneralConfigurationViewModel _generalConfigurationVm;

        public SwitchProtocolRegisterCommand(GeneralConfigurationViewModel generalConfigurationVm) {
            _generalConfigurationVm = generalConfigurationVm;
        }

        public override void Execute(object parameter) {
            // If the parameter is true then unregister the protocol
            if(parameter is true) {
                if(RegisterProtocolService.UnregisterProtocol()) {
                    _generalConfigurationVm.IsProtocolRegistered = false;
                }
            }
            // Else register it
            else if(RegisterProtocolService.RegisterProtocol()) {
                _generalConfigurationVm.IsProtocolRegistered = true;
            }
        }
    }
}

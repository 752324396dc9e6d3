/*
 * Base for the app's commands: it is always executable unless a subclass overrides CanExecute, and
 * OnCanExecutedChanged lets subclasses make bound controls query it again.
 */
using System;
using System.Windows.Input;

namespace AlveTo.Gui.Commands {
    public abstract class CommandBase : ICommand {
        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter) {
            return true;
        }

        public abstract void Execute(object parameter);

        protected void OnCanExecutedChanged() {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

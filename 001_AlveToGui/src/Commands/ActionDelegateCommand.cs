/*
 * Wraps a delegate as a command whose Execute calls the stored action; the generic form first
 * casts the command parameter to T.
 */
using System;

namespace AlveTo.Gui.Commands {
    class ActionDelegateCommand : CommandBase {
        Action action;

        public ActionDelegateCommand(Action action) {
            this.action = action;
        }

        public override void Execute(object parameter) {
            action();
        }
    }
    class ActionDelegateCommand<T> : CommandBase {
        Action<T> action;

        public ActionDelegateCommand(Action<T> action) {
            this.action = action;
        }

        public override void Execute(object parameter) {
            // A parameter that isn't a T makes this cast throw, as does null when T is a
            // non-nullable value type.
            action((T)parameter);
        }
    }
}

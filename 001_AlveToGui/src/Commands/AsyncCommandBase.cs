using System.Threading.Tasks;

namespace AlveTo.Gui.Commands {
    /// <summary>
    /// Runs ExecuteAsync and keeps the command disabled until the task it returns has ended.
    /// </summary>
    abstract class AsyncCommandBase : CommandBase {
        private bool _isExecuting;

        public override bool CanExecute(object parameter) {
            return !_isExecuting && base.CanExecute(parameter);
        }

        public abstract Task ExecuteAsync(object parameter);

        public override async void Execute(object parameter) {
            _isExecuting = true;
            OnCanExecutedChanged();
            try {
                // A fault of the task is the command's own to report, so only its end is awaited.
                await ExecuteAsync(parameter).ContinueWith(t => { });
            }
            finally {
                _isExecuting = false;
                OnCanExecutedChanged();
            }
        }
    }
}

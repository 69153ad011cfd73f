using System;
using System.Windows.Input;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// A command for menus and buttons that can be switched off; CanExecute follows Enabled.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        private bool enabled = true;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// True by default. A change raises CanExecuteChanged, so bound controls update.
        /// </summary>
        public bool Enabled
        {
            get => enabled;
            set
            {
                if (enabled == value)
                {
                    return;
                }

                enabled = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            return Enabled;
        }

        public abstract void Execute(object parameter);
    }
}

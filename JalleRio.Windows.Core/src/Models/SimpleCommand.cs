using System;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// Runs an action, unless the command is disabled.
    /// </summary>
    public class SimpleCommand : CommandBase
    {
        private readonly Action action;

        public SimpleCommand(Action action)
        {
            this.action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public override void Execute(object parameter)
        {
            if (Enabled)
            {
                action();
            }
        }
    }
}

/*
 * Navigation command with no payload: only the type byte of the native struct is set, so any two
 * instances are equal and share one hash code.
 */
using Lorvino.Bluetooth.Base.Model.Enums;

namespace Lorvino.Bluetooth.Base.Model.NavigationCommands
{
    public class FlyToOverviewCommand : NavigationCommand
    {
        public override NavigationCommandType CommandType
        {
            get { return NavigationCommandType.FlyToOverview; }
        }

        protected override int HashCode
        {
            get { return CommandType.GetHashCode(); }
        }

        public override NavigationCommandStruct GetNativeStruct()
        {
            return new NavigationCommandStruct
            {
                type = CommandType
            };
        }

        protected override bool IsSameAs(NavigationCommand command)
        {
            // The base operator has already checked that both objects are the same class, so
            // comparing the type is enough.
            return command.CommandType == NavigationCommandType.FlyToOverview;
        }
    }
}

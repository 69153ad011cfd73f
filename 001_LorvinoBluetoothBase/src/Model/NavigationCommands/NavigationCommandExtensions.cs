/*
 * Turns a native struct back into the matching command object by switching on its type byte.
 */
using System;

namespace Lorvino.Bluetooth.Base.Model.NavigationCommands
{
    public static class NavigationCommandExtensions
    {
        public static NavigationCommand ToNavigationCommand(this NavigationCommandStruct command)
        {
            switch (command.type)
            {
                case Enums.NavigationCommandType.FlyToObject:
                    return new FlyToObjectCommand(command);

                case Enums.NavigationCommandType.FlyToOverview:
                    // FlyToOverview carries no payload, so the struct is not passed on.
                    return new FlyToOverviewCommand();

                case Enums.NavigationCommandType.GoToPath:
                    return new GoToPathCommand(command);

                case Enums.NavigationCommandType.GoToVideo:
                    return new GoToVideoCommand(command);

                case Enums.NavigationCommandType.MoveCamera:
                    return new MoveCameraCommand(command);
            }

            // A type byte outside the five enum members, such as 0, falls out of the switch and
            // throws ArgumentException.
            throw new ArgumentException(string.Format("Unknown command type {0}", command.type));
        }
    }
}

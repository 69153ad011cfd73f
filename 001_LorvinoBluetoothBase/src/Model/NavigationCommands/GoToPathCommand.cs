/*
 * Navigation command naming a position in a path as an unsigned step index and an unsigned action
 * index. It is built either from the native struct, whose offsets 8 and 12 hold the two indices,
 * or from signed ints, and both equality and hashing use both indices.
 */
using Lorvino.Bluetooth.Base.Model.Enums;

namespace Lorvino.Bluetooth.Base.Model.NavigationCommands
{
    public class GoToPathCommand : NavigationCommand
    {
        public uint StepIndex { get; }
        public uint ActionIndex { get; }

        public GoToPathCommand(NavigationCommandStruct navigationCommand)
        {
            StepIndex = navigationCommand.pathPositionStepIndex;
            ActionIndex = navigationCommand.pathPositionActionIndex;
        }

        public GoToPathCommand(int stepIndex, int actionIndex)
        {
            // Negative inputs clamp to zero instead of wrapping; for example, (-3, 5) gives
            // StepIndex 0 and ActionIndex 5, where a plain cast would turn -3 into 4294967293.
            StepIndex = stepIndex < 0 ? 0 : (uint)stepIndex;
            ActionIndex = actionIndex < 0 ? 0 : (uint)actionIndex;
        }

        public override NavigationCommandType CommandType
        {
            get { return NavigationCommandType.GoToPath; }
        }

        protected override int HashCode
        {
            get { return string.Format("{0}_{1}_{2}", CommandType, StepIndex, ActionIndex).GetHashCode(); }
        }

        public override NavigationCommandStruct GetNativeStruct()
        {
            return new NavigationCommandStruct
            {
                type = CommandType,
                pathPositionStepIndex = StepIndex,
                pathPositionActionIndex = ActionIndex
            };
        }

        protected override bool IsSameAs(NavigationCommand command)
        {
            GoToPathCommand goToPathCommand = command as GoToPathCommand;
            return goToPathCommand != null &&
                   goToPathCommand.StepIndex == StepIndex &&
                   goToPathCommand.ActionIndex == ActionIndex;
        }
    }
}

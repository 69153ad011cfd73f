/*
 * Navigation command that targets a video by a 64-bit object hash, with a play or pause state and
 * a position. The struct constructor reads the three video fields, GetNativeStruct writes them
 * back, and equality needs the hash, the state and the position all to match exactly.
 */
using Lorvino.Bluetooth.Base.Model.Enums;
using System;

namespace Lorvino.Bluetooth.Base.Model.NavigationCommands
{
    public class GoToVideoCommand : NavigationCommand
    {
        public ulong ObjectIdHash { get; }
        public VideoState State { get; }
        public double Position { get; }

        public GoToVideoCommand(NavigationCommandStruct navigationCommand)
        {
            // These fields share their bytes with the fields other command kinds use from offset 8
            // on, so they mean something only when the struct's type is GoToVideo.
            ObjectIdHash = navigationCommand.videoPositionObjectIDHash;
            State = navigationCommand.videoPositionState;
            Position = navigationCommand.videoPositionPosition;
        }

        public GoToVideoCommand(string objectId, VideoState state, double position)
        {
            State = state;
            Position = position;
            throw new NotImplementedException("Object ids are not supported yet");
        }

        public override NavigationCommandType CommandType
        {
            get { return NavigationCommandType.GoToVideo; }
        }

        protected override int HashCode
        {
            get { return string.Format("{0}_{1}_{2}_{3}", CommandType, ObjectIdHash, State, Position).GetHashCode(); }
        }

        public override NavigationCommandStruct GetNativeStruct()
        {
            return new NavigationCommandStruct
            {
                type = CommandType,
                videoPositionObjectIDHash = ObjectIdHash,
                videoPositionState = State,
                videoPositionPosition = Position
            };
        }

        protected override bool IsSameAs(NavigationCommand command)
        {
            GoToVideoCommand goToVideoCommand = command as GoToVideoCommand;
            // Position is compared with ==, so any difference at all, such as 12.5 against
            // 12.5000001, makes the commands unequal.
            return goToVideoCommand != null &&
                   goToVideoCommand.ObjectIdHash == ObjectIdHash &&
                   goToVideoCommand.Position == Position &&
                   goToVideoCommand.State == State;
        }
    }
}

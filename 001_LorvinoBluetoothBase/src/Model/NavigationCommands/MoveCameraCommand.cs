/*
 * Navigation command that describes a camera view as centre coordinates, width, height and
 * rotation, all doubles. It round-trips through the native struct's five doubles at offsets 8 to
 * 47, and two commands are equal only when all five values match exactly.
 */
using Lorvino.Bluetooth.Base.Model.Enums;

namespace Lorvino.Bluetooth.Base.Model.NavigationCommands
{
    public class MoveCameraCommand : NavigationCommand
    {
        public double Width { get; }
        public double Height { get; }
        public double CenterX { get; }
        public double CenterY { get; }
        public double Rotation { get; }

        public MoveCameraCommand(NavigationCommandStruct navigationCommand)
        {
            CenterX = navigationCommand.cameraPositionCenterX;
            CenterY = navigationCommand.cameraPositionCenterY;
            Width = navigationCommand.cameraPositionWidth;
            Height = navigationCommand.cameraPositionHeight;
            Rotation = navigationCommand.cameraPositionRotation;
        }

        /// <summary>
        /// The argument order is centre X, centre Y, width, height, rotation, which differs from
        /// the struct's field order of width, height, centre X, centre Y, rotation, so callers must
        /// follow this order and not the struct's.
        /// </summary>
        public MoveCameraCommand(double centerX, double centerY, double width, double height, double rotation)
        {
            CenterX = centerX;
            CenterY = centerY;
            Width = width;
            Height = height;
            Rotation = rotation;
        }

        public override NavigationCommandType CommandType
        {
            get { return NavigationCommandType.MoveCamera; }
        }

        protected override int HashCode
        {
            // All five values join the type in one string before hashing; for centre (1, 2), size
            // 3 by 4 and rotation 0, the string is MoveCamera_1_2_3_4_0.
            get { return string.Format("{0}_{1}_{2}_{3}_{4}_{5}", CommandType, CenterX, CenterY, Width, Height, Rotation).GetHashCode(); }
        }

        public override NavigationCommandStruct GetNativeStruct()
        {
            return new NavigationCommandStruct
            {
                type = CommandType,
                cameraPositionWidth = Width,
                cameraPositionHeight = Height,
                cameraPositionCenterX = CenterX,
                cameraPositionCenterY = CenterY,
                cameraPositionRotation = Rotation
            };
        }

        protected override bool IsSameAs(NavigationCommand command)
        {
            MoveCameraCommand moveCameraCommand = command as MoveCameraCommand;
            return moveCameraCommand != null &&
                   moveCameraCommand.Width == Width &&
                   moveCameraCommand.Height == Height &&
                   moveCameraCommand.CenterX == CenterX &&
                   moveCameraCommand.CenterY == CenterY &&
                   moveCameraCommand.Rotation == Rotation;
        }
    }
}

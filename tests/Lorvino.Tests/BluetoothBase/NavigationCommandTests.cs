using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Lorvino.Bluetooth.Base.Model.Enums;
using Lorvino.Bluetooth.Base.Model.NavigationCommands;
using Xunit;

namespace Lorvino.Tests.BluetoothBase
{
    public class NavigationCommandTests
    {
        private static NavigationCommandStruct Struct(NavigationCommandType type, Action<byte[]> fill = null)
        {
            var bytes = new byte[48];
            bytes[0] = (byte)type;
            fill?.Invoke(bytes);
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return (NavigationCommandStruct)Marshal.PtrToStructure(
                    handle.AddrOfPinnedObject(), typeof(NavigationCommandStruct));
            }
            finally
            {
                handle.Free();
            }
        }

        public static IEnumerable<object[]> EveryCommandType()
        {
            yield return new object[] { new GoToPathCommand(5, 6) };
            yield return new object[] { new MoveCameraCommand(1.5, -2.25, 100, 50, 0.5) };
            yield return new object[] { new FlyToOverviewCommand() };
            yield return new object[] { new FlyToObjectCommand(Struct(NavigationCommandType.FlyToObject, b => BitConverter.GetBytes(0x0102030405060708UL).CopyTo(b, 8))) };
            yield return new object[] { new GoToVideoCommand(Struct(NavigationCommandType.GoToVideo, b =>
            {
                BitConverter.GetBytes(42UL).CopyTo(b, 8);
                b[16] = (byte)VideoState.Pause;
                BitConverter.GetBytes(12.75).CopyTo(b, 20);
            })) };
        }

        [Theory]
        [MemberData(nameof(EveryCommandType))]
        public void EveryCommandSurvivesTheTripToItsNativeStructAndBack(NavigationCommand command)
        {
            var native = command.GetNativeStruct();
            var back = native.ToNavigationCommand();

            Assert.Equal(command.CommandType, native.type);
            Assert.IsType(command.GetType(), back);
            Assert.True(command == back);
            Assert.Equal(command.GetHashCode(), back.GetHashCode());
        }

        [Fact]
        public void TheNativeStructKeepsTheWireLayout()
        {
            var native = new GoToVideoCommand(Struct(NavigationCommandType.GoToVideo, b =>
            {
                BitConverter.GetBytes(7UL).CopyTo(b, 8);
                b[16] = (byte)VideoState.Pause;
                BitConverter.GetBytes(3.5).CopyTo(b, 20);
            }));

            Assert.Equal(48, Marshal.SizeOf(typeof(NavigationCommandStruct)));
            Assert.Equal(7UL, native.ObjectIdHash);
            Assert.Equal(VideoState.Pause, native.State);
            Assert.Equal(3.5, native.Position);
        }

        [Fact]
        public void EqualityNeedsTheSameCommandTypeAndPayload()
        {
            Assert.True(new GoToPathCommand(2, 5) == new GoToPathCommand(2, 5));
            Assert.True(new GoToPathCommand(2, 5).Equals((object)new GoToPathCommand(2, 5)));
            Assert.True(new GoToPathCommand(2, 5) != new GoToPathCommand(2, 6));
            Assert.True(new FlyToOverviewCommand() == new FlyToOverviewCommand());
            Assert.False(new MoveCameraCommand(0, 0, 100, 50, 0) == new MoveCameraCommand(0, 0, 50, 100, 0));

            // A zeroed GoToPath and a payload-free FlyToOverview share no type, so they differ.
            Assert.False(new GoToPathCommand(0, 0).Equals(new FlyToOverviewCommand()));
            Assert.False(new FlyToOverviewCommand() == null);
            Assert.True((NavigationCommand)null == null);

            var set = new HashSet<NavigationCommand> { new GoToPathCommand(1, 1), new GoToPathCommand(1, 1), new FlyToOverviewCommand() };
            Assert.Equal(2, set.Count);
        }

        [Theory]
        [InlineData((byte)0)]
        [InlineData((byte)6)]
        [InlineData((byte)255)]
        public void AnUnknownOrZeroTagIsRefused(byte tag)
        {
            var native = Struct((NavigationCommandType)tag);

            Assert.Throws<ArgumentException>(() => native.ToNavigationCommand());
        }

        [Fact]
        public void GoToPathClampsNegativeIndicesToZero()
        {
            var command = new GoToPathCommand(-3, 2);

            Assert.Equal(0u, command.StepIndex);
            Assert.Equal(2u, command.ActionIndex);
            Assert.Equal(0u, new GoToPathCommand(4, -1).ActionIndex);
        }
    }
}

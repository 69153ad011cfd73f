/*
 * Checks the conversion between NavigationCommand objects and the 48-byte NavigationCommandStruct.
 * A helper writes a type tag into byte 0 and fields at fixed offsets of a zeroed buffer, pins it
 * and marshals it into the struct, which then builds the commands that are not made from plain
 * constructor arguments here. Every listed command must survive GetNativeStruct and
 * ToNavigationCommand with equal value and hash, and the listed unknown tags must throw.
 */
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
        /// <summary>
        /// fill runs after the tag is written, so callers place fields at offsets 8, 16 and 20; the
        /// array is pinned only for the copy and released in finally.
        /// </summary>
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

        /// <summary>
        /// One case per command type; FlyToObject and GoToVideo are built from structs, the others
        /// from their constructors.
        /// </summary>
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
            // Checks the == operator separately from the type check, so operator equality is
            // covered too.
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

            // Layout used above: type tag at 0, object id hash at 8, state at 16 and position at
            // 20, inside 48 bytes.
            Assert.Equal(48, Marshal.SizeOf(typeof(NavigationCommandStruct)));
            Assert.Equal(7UL, native.ObjectIdHash);
            Assert.Equal(VideoState.Pause, native.State);
            Assert.Equal(3.5, native.Position);
        }

        [Theory]
        [InlineData((byte)0)]
        [InlineData((byte)6)]
        [InlineData((byte)255)]
        public void AnUnknownOrZeroTagIsRefused(byte tag)
        {
            // Every other byte stays zero, so only the tag differs between cases.
            var native = Struct((NavigationCommandType)tag);

            Assert.Throws<ArgumentException>(() => native.ToNavigationCommand());
        }

    }
}

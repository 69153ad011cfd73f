/*
 * Defines the native layout shared by all navigation commands and the abstract base class that the
 * concrete commands extend. NavigationCommandStruct works as a union: the command type sits at
 * offset 0, and each kind reuses the bytes from offset 8 on for its own fields, so only the fields
 * of the kind named by type hold meaningful values. In the base class, every equality path goes
 * through operator ==, which requires the same runtime class and then hands off to IsSameAs.
 */
using Lorvino.Bluetooth.Base.Model.Enums;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Lorvino.Bluetooth.Base.Model.NavigationCommands
{
    /// <summary>
    /// Set default Pack = 8, cause this way the sizeof() function in C++ will returrn back the same size as
    /// Marshal.SizeOf() function in C#
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 8)]
    public struct NavigationCommandStruct
    {
        [FieldOffset(0)]
        public NavigationCommandType type;
        [FieldOffset(8)]
        public uint pathPositionStepIndex;
        [FieldOffset(12)]
        public uint pathPositionActionIndex;
        [FieldOffset(8)]
        public double cameraPositionWidth;
        [FieldOffset(16)]
        public double cameraPositionHeight;
        [FieldOffset(24)]
        public double cameraPositionCenterX;
        [FieldOffset(32)]
        public double cameraPositionCenterY;
        [FieldOffset(40)]
        public double cameraPositionRotation;
        [FieldOffset(8)]
        public UInt64 objectIdHash;
        [FieldOffset(8)]
        public UInt64 videoPositionObjectIDHash;
        [FieldOffset(16)]
        public VideoState videoPositionState;
        [FieldOffset(20)]
        public double videoPositionPosition;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct MoveCameraCommandStruct
    {
        [FieldOffset(0)]
        public NavigationCommandType type;
        [FieldOffset(8)]
        public double cameraPositionWidth;
        [FieldOffset(16)]
        public double cameraPositionHeight;
        [FieldOffset(24)]
        public double cameraPositionCenterX;
        [FieldOffset(32)]
        public double cameraPositionCenterY;
        [FieldOffset(40)]
        public double cameraPositionRotation;
    }

    public abstract class NavigationCommand : IEquatable<NavigationCommand>, IEqualityComparer<NavigationCommand>
    {
        public abstract NavigationCommandType CommandType { get; }

        protected abstract int HashCode { get; }

        public abstract NavigationCommandStruct GetNativeStruct();

        protected abstract bool IsSameAs(NavigationCommand command);

        public static bool operator ==(NavigationCommand a, NavigationCommand b)
        {
            // object.Equals is used for the null checks because writing a == null here would call
            // this operator again and recurse without end.
            if (object.Equals(a, null) && object.Equals(b, null))
                return true;

            // The GetType check means this operator calls IsSameAs only with an argument of the
            // same class, and two different command kinds are never equal.
            return !object.Equals(a, null) && !object.Equals(b, null) && a.GetType() == b.GetType() && a.IsSameAs(b);
        }

        public static bool operator !=(NavigationCommand a, NavigationCommand b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return (this == obj as NavigationCommand);
        }

        public override int GetHashCode()
        {
            return HashCode;
        }

        public bool Equals(NavigationCommand other)
        {
            return (this == other);
        }

        public bool Equals(NavigationCommand x, NavigationCommand y)
        {
            return (x == y);
        }

        public int GetHashCode(NavigationCommand obj)
        {
            // obj must not be null; the call goes to the overridden GetHashCode and so to the
            // subclass's HashCode.
            return obj.GetHashCode();
        }
    }
}

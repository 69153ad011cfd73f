/*
 * Navigation command that moves to an object identified only by a 64-bit hash, which is read from
 * and written to the offset-8 field of the native struct. Two such commands are equal when their
 * hashes match, and the hash code folds the type and the object hash into one string.
 */
using Lorvino.Bluetooth.Base.Model.Enums;
using System;

namespace Lorvino.Bluetooth.Base.Model.NavigationCommands
{
    public class FlyToObjectCommand : NavigationCommand
    {
        public ulong ObjectIdHash { get; }

        public FlyToObjectCommand(NavigationCommandStruct navigationCommand)
        {
            ObjectIdHash = navigationCommand.objectIdHash;
        }

        public FlyToObjectCommand(string objectId)
        {
            throw new NotImplementedException("Object ids are not supported yet");
        }

        public override NavigationCommandType CommandType
        {
            get { return NavigationCommandType.FlyToObject; }
        }

        protected override int HashCode
        {
            // Formatting the type and the object hash into one string keeps the hash code in step
            // with IsSameAs, which compares only the object hash.
            get { return string.Format("{0}_{1}", CommandType, ObjectIdHash).GetHashCode(); }
        }

        public override NavigationCommandStruct GetNativeStruct()
        {
            return new NavigationCommandStruct
            {
                type = CommandType,
                objectIdHash = ObjectIdHash
            };
        }

        protected override bool IsSameAs(NavigationCommand command)
        {
            FlyToObjectCommand flyToObjectCommand = command as FlyToObjectCommand;
            return flyToObjectCommand != null && flyToObjectCommand.ObjectIdHash == ObjectIdHash;
        }
    }
}

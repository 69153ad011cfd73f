/*
 * Pairs a Guid with a byte payload; the constructor stores the given array reference, and only
 * this class can reassign either property.
 */
using System;
namespace Lorvino.Bluetooth.Model
{
    public class UpdateRequest
    {
        public Guid Uuid { get; private set; }
        public Byte[] Data { get; private set; }

        public UpdateRequest(Guid uuid, Byte[] data)
        {
            this.Uuid = uuid;
            this.Data = data;
        }
    }
}

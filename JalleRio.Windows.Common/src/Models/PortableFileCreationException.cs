/*
 * An exception that carries, besides its message, the PortableCreationResultKind that says why
 * building the portable package failed.
 */
using System;

namespace JalleRio.Windows.Common.Models
{
    public class PortableFileCreationException : Exception
    {
        public PortableFileCreationException(PortableCreationResultKind kind, string message)
            : base(message)
        {
            Kind = kind;
        }

        public PortableCreationResultKind Kind { get; }
    }
}

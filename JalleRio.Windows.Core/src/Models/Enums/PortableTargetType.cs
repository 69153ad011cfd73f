using System;

namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The systems a portable (offline) copy of a presentation is made for; several may be chosen.
    /// </summary>
    [Flags]
    public enum PortableTargetType
    {
        None = 0,
        Windows = 1,
        Mac = 2
    }
}

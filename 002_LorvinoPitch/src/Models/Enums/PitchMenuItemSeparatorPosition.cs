/*
 * Flags: Before 1 and After 2 combine to 3 for separators on both sides, and None is 0.
 */
using System;

namespace Lorvino.Pitch.Models.Enums
{
    [Flags]
    public enum PitchMenuItemSeparatorPosition
    {
        None,
        Before = 1,
        After = 1 << 1
    }
}

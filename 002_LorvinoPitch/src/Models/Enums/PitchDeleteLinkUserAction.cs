/*
 * Flags: RevokeLink 1 and ResetAnalytics 2 combine to 3, while Cancel 0 sets no bits.
 */
using System;

namespace Lorvino.Pitch.Models.Enums
{
    [Flags]
    public enum PitchDeleteLinkUserAction
    {
        Cancel = 0,
        RevokeLink = 1,
        ResetAnalytics = 1 << 1
    }
}

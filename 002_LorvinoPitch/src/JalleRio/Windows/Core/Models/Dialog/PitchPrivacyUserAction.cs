/*
 * Privacy dialog user actions; Close is the only member.
 */
namespace JalleRio.Windows.Core.Models.Dialog
{
    public enum PitchPrivacyUserAction
    {
        Close
    }
}

/*
 * Revoke progress states; Started is 0, so it is the default.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum RevokeStatus
    {
        Started,
        Finished,
        Cancelled,
        Failed
    }
}

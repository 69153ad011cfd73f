/*
 * Save outcomes; Success is 0, so a default value reads success.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public enum SaveResult
    {
        Success,
        Error,
        ErrorExternalEdit,
        FailWithUploadAttempt
    }
}

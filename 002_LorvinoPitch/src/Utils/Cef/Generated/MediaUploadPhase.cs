/*
 * Upload phases numbered 0 to 5, PREPROCESSING first, CONVERSION_DONE last.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public enum MediaUploadPhase
    {
        PREPROCESSING,
        UPLOADING,
        UPLOAD_FINALIZING,
        UPLOAD_DONE,
        CONVERTING,
        CONVERSION_DONE
    }
}

/*
 * Records whether a media upload status is valid, with its error and state; the public fields and
 * the properties read and write the same storage.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public class MediaUploadStatusResult
    {
        public bool isValid;
        public MediaError errorCode;
        public MediaUploadState state;

        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }

        public MediaError Error
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        public MediaUploadState State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// Used for a known error: the result is invalid and State stays null.
        /// </summary>
        public MediaUploadStatusResult(MediaError error)
        {
            IsValid = false;
            Error = error;
        }

        public MediaUploadStatusResult(MediaUploadState state)
        {
            // Only an explicit false marks a failed conversion; a null state or a
            // ConversionJobSuccess that is not false counts as valid, with Error left at its
            // default.
            if (state?.ConversionJobSuccess == false)
            {
                IsValid = false;
                Error = MediaError.CONVERSION_JOB_FAILED;
            }
            else
            {
                IsValid = true;
            }

            State = state;
        }
    }
}

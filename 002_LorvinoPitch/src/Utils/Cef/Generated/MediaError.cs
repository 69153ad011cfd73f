/*
 * Error codes for media upload and conversion, starting at 0 with TOKEN_INVALID_RESPONSE; the
 * PPTX_ members cover PowerPoint status and API failures.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public enum MediaError
    {
        TOKEN_INVALID_RESPONSE,
        TOKEN_INVALID_JSON,
        TOKEN_RESPONSE_FAILURE,
        CONVERSION_JOB_FAILED,
        MEDIA_UPLOAD_RESPONSE_FAILURE,
        PPTX_STATUS_NO_RESULTS,
        PPTX_STATUS_REQUEST_FAILED,
        PPTX_API_NO_STATUS_TOKEN,
        PPTX_API_REQUEST_FAILED,
        PPTX_FINISHED_WITH_INVALID_RESPONSE

    }
}

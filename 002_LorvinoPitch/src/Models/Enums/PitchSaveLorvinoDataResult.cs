/*
 * Save outcome whose members each carry the log status or error code attribute recorded for them;
 * Success is 0 and the four failures follow as 1 to 4.
 */
using JalleRio.Windows.Common.Logging.Models.LogFields;

namespace Lorvino.Pitch.Models.Enums
{
    public enum PitchSaveLorvinoDataResult
    {
        [LogStatusInformationWithErrorCode(StatusLogFieldValues.Success)]
        Success = 0,

        /// <summary>
        /// Values after Success are implicit, so reordering or inserting members changes their
        /// numbers for anything that stores or compares them.
        /// </summary>
        [LogStatusInformationWithErrorCode(ErrorLogFieldValues.LorvinoSaveSavingXmlFailed)]
        SaveLorvinoXmlFailed,

        [LogStatusInformationWithErrorCode(ErrorLogFieldValues.LorvinoSaveUploadFailed)]
        UploadLorvinoXmlFailed,

        [LogStatusInformationWithErrorCode(ErrorLogFieldValues.LorvinoSaveSaveDescriptorFailed)]
        SaveLorvinoDescriptorFailed,

        [LogStatusInformationWithErrorCode(ErrorLogFieldValues.LorvinoSaveSaveCoeditSessionStateCacheError)]
        SaveLorvinoCoeditSessionStateFailed
    }
}

/*
 * Holds upload progress per token: set it, read the latest value, or remove it.
 */
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchMediaUploadProgressStore
    {
        UploadProgress GetLatestProgress(string token);

        void Remove(string token);

        void SetProgress(string token, UploadProgress progress);
    }
}

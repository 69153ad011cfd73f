/*
 * Keeps the latest upload progress for each token in a ConcurrentDictionary, so it can be read and
 * written from several threads without extra locking.
 */
using System.Collections.Concurrent;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Pitch.Utils
{
    public class PitchMediaUploadProgressStore : IPitchMediaUploadProgressStore
    {
        private readonly ConcurrentDictionary<string, UploadProgress> progressStore;

        public PitchMediaUploadProgressStore()
        {
            progressStore = new ConcurrentDictionary<string, UploadProgress>();
        }

        public UploadProgress GetLatestProgress(string token)
        {
            UploadProgress progress = null;
            // An unknown token yields null instead of throwing. A null token still throws, because
            // ConcurrentDictionary rejects null keys.
            progressStore.TryGetValue(token, out progress);
            return progress;
        }

        public void Remove(string token)
        {
            UploadProgress progress;
            progressStore.TryRemove(token, out progress);
        }

        public void SetProgress(string token, UploadProgress progress)
        {
            // Last write wins: an existing entry is replaced outright, not merged with the new
            // progress.
            progressStore.AddOrUpdate(token, progress, (_, __) => { return progress; });
        }
    }
}

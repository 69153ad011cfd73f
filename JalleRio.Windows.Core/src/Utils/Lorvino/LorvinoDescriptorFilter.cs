/*
 * Answers visibility and lookup questions about the store's presentation descriptors. The
 * visibility check runs its tests in order (ownership for the own-list view, folder membership
 * through the folder store, then title search) and rejects at the first test that fails. Lookups
 * scan the store's current collection on each call and treat a missing collection as empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Looks up the store's descriptors and decides which ones a home screen filter shows: the
    /// list view (all, or the user's own), then the folder, then the search text in the title.
    /// </summary>
    public class LorvinoDescriptorFilter : ILorvinoDescriptorFilter
    {
        private readonly ILorvinoStore lorvinoStore;
        private readonly IFolderStore folderStore;
        private readonly IPreferencesDataStorage preferencesDataStorage;

        public LorvinoDescriptorFilter(ILorvinoStore lorvinoStore, IFolderStore folderStore, IPreferencesDataStorage preferencesDataStorage)
        {
            this.lorvinoStore = lorvinoStore;
            this.folderStore = folderStore;
            this.preferencesDataStorage = preferencesDataStorage;
        }

        public bool IsLorvinoVisible(LorvinoDescriptor lorvinoDescriptor, LorvinoFilter filter)
        {
            if (lorvinoDescriptor == null)
            {
                return false;
            }

            // With no filter every presentation is shown.
            if (filter == null)
            {
                return true;
            }

            if (filter.LorvinoListView == LorvinoListView.MyOwnLorvinoList && !IsOwnedByUser(lorvinoDescriptor))
            {
                return false;
            }

            if (filter.Fid != null && !folderStore.IsLorvinoInFolder(lorvinoDescriptor, filter.Fid))
            {
                return false;
            }

            // The search is a case-insensitive substring match in the current culture. A null
            // title counts as empty, so it never matches a non-empty search text.
            return !filter.IsSearching ||
                   (lorvinoDescriptor.Title ?? string.Empty).IndexOf(filter.SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        public LorvinoDescriptor GetLorvinoDescriptorByOid(Oid oid)
        {
            // An invalid online id returns null without scanning; if several descriptors share the
            // id, the first one wins.
            return oid.IsValid() ? Descriptors.FirstOrDefault(descriptor => descriptor.Oid == oid) : null;
        }

        public IEnumerable<LorvinoDescriptor> FindLorvinoDescriptorsByTitleStartWith(string titleStart)
        {
            // The match is an ordinal, case-sensitive prefix test, and a null prefix matches every
            // titled descriptor; ToList takes a snapshot, so later changes in the store do not
            // change the result.
            return Descriptors
                .Where(descriptor => descriptor.Title != null && descriptor.Title.StartsWith(titleStart ?? string.Empty, StringComparison.Ordinal))
                .ToList();
        }

        private IEnumerable<LorvinoDescriptor> Descriptors => lorvinoStore.LorvinoDescriptors ?? Enumerable.Empty<LorvinoDescriptor>();

        /// <summary>
        /// A presentation without owner (not online yet) was made here, by the user.
        /// </summary>
        private bool IsOwnedByUser(LorvinoDescriptor lorvinoDescriptor)
        {
            // A descriptor without a valid owner id counts as the user's own; otherwise the owner
            // id must equal the signed-in account's user id.
            return !lorvinoDescriptor.OwnerId.IsValid() || lorvinoDescriptor.OwnerId == preferencesDataStorage.UserAccount?.UserId;
        }
    }
}

/*
 * Adjusts the base permission table by replacing the Copy and Move checks with Pitch rules.
 * Ownership is decided by comparing the document's OwnerId with the user id of the account held in
 * preferences storage.
 */
using System;
using System.Collections.Generic;
using JalleRio.Windows.Common.Logging.Models.Enums;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Utils.Lorvino {
    public class PitchPermissionHandler : PermissionHandler {
        private readonly IFolderStore folderStore;
        private readonly IPreferencesDataStorage preferencesDataStorage;

        public PitchPermissionHandler(IFolderStore folderStore,
            IPreferencesDataStorage preferencesDataStorage) {
            this.folderStore = folderStore;
            this.preferencesDataStorage = preferencesDataStorage;
        }

        /// <summary>
        /// Copy is allowed for editors or the owner. Move is allowed only for the owner. Both
        /// replace the base checkers.
        /// </summary>
        protected override Dictionary<LorvinoFeatureName, Func<LorvinoDescriptor, bool>> CreatePermissionCheckerDictionary() {
            // Starts from the base checkers, so every feature other than Copy and Move keeps its
            // base rule.
            var pDictionary = base.CreatePermissionCheckerDictionary();
            pDictionary[LorvinoFeatureName.Copy] = lorvinoDescriptor =>
                lorvinoDescriptor.CanEdit || IsOwner(lorvinoDescriptor);
            // Move uses only the ownership test. An editor who is not the owner can copy a
            // document but cannot move it.
            pDictionary[LorvinoFeatureName.Move] = IsOwner;
            return pDictionary;
        }

        private bool IsOwner(LorvinoDescriptor lorvinoDescriptor) {
            // The null-conditional chain makes the comparison against null instead of throwing
            // when preferences storage or its user account is missing.
            return lorvinoDescriptor.OwnerId == preferencesDataStorage?.UserAccount?.UserId;
        }
    }
}

using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// What the editor state machine knows when a presentation is opened, from which it picks the
    /// first screen of the editor.
    /// </summary>
    public class OpenLorvinoArgs
    {
        public LorvinoDescriptor LorvinoDescriptor { get; set; }

        /// <summary>
        /// The editor the presentation opens in.
        /// </summary>
        public IEditorViewModel EditorViewModel { get; set; }

        public LorvinoOpeningMode OpeningMode { get; set; }

        public bool IsOnline { get; set; }

        /// <summary>
        /// The user may edit the presentation.
        /// </summary>
        public bool CanEdit { get; set; }

        /// <summary>
        /// The presentation's content was never downloaded to this computer.
        /// </summary>
        public bool IsNotDownloaded { get; set; }

        /// <summary>
        /// The local copy is older than the online one.
        /// </summary>
        public bool IsOlderVersionDownloaded { get; set; }

        /// <summary>
        /// What a sync of the presentation would do now.
        /// </summary>
        public SyncAction NextSyncAction { get; set; }

        /// <summary>
        /// The sync work already queued or running for the presentation, and its status.
        /// </summary>
        public SyncAction SyncAction { get; set; }

        public SyncStatus SyncStatus { get; set; }
    }
}

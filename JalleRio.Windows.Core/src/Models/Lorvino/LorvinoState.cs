using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// What goes on with a presentation while it is open: unsaved editor changes, co-editing, a
    /// remote presentation session, the editor's loading. It is not stored with the descriptor.
    /// </summary>
    public class LorvinoState
    {
        private readonly Subject<bool> saveNeededStream = new Subject<bool>();
        private readonly Subject<SyncEvent> syncEvents = new Subject<SyncEvent>();
        private readonly Subject<Unit> syncStarted = new Subject<Unit>();
        private readonly Subject<IDictionary<string, UploadMediaEntity>> mediaUploaded = new Subject<IDictionary<string, UploadMediaEntity>>();
        private bool xmlSaveNeeded;
        private bool previewSaveNeeded;

        /// <summary>
        /// The editor has changes to its xml that are not saved yet.
        /// </summary>
        public bool XmlSaveNeeded
        {
            get => xmlSaveNeeded;
            set => SetSaveNeeded(ref xmlSaveNeeded, value);
        }

        /// <summary>
        /// The editor has preview images that are not saved yet.
        /// </summary>
        public bool PreviewSaveNeeded
        {
            get => previewSaveNeeded;
            set => SetSaveNeeded(ref previewSaveNeeded, value);
        }

        /// <summary>
        /// True while the xml or the previews wait to be saved.
        /// </summary>
        public bool SaveNeeded => XmlSaveNeeded || PreviewSaveNeeded;

        /// <summary>
        /// Emits <see cref="SaveNeeded"/> each time it changes; the current value is not emitted on
        /// subscription.
        /// </summary>
        public IObservable<bool> SaveNeededStream => saveNeededStream.AsObservable();

        /// <summary>
        /// The editor is connected to the co-editing server for this presentation.
        /// </summary>
        public bool IsCoeditEnabled { get; set; }

        /// <summary>
        /// The presentation is being presented remotely (online meeting) from this editor.
        /// </summary>
        public bool IsRemoteSessionOngoing { get; set; }

        /// <summary>
        /// The part of a deep link after the presentation's id, handed to the editor when it
        /// opens; null once the editor took it, "" for a link to the presentation itself.
        /// </summary>
        public string DeepLinkingParameters { get; set; }

        public bool IsEditorLoadingCompleted { get; private set; }

        /// <summary>
        /// The outcome of each synchronisation (upload, download …) of the presentation.
        /// </summary>
        public IObservable<SyncEvent> SyncEvents => syncEvents.AsObservable();

        /// <summary>
        /// Emits when a synchronisation of the presentation starts running.
        /// </summary>
        public IObservable<Unit> SyncStarted => syncStarted.AsObservable();

        /// <summary>
        /// The local media a synchronisation uploaded, keyed by their local url, once the saved xml
        /// points at them.
        /// </summary>
        public IObservable<IDictionary<string, UploadMediaEntity>> MediaUploaded => mediaUploaded.AsObservable();

        public void NotifyMediaUploaded(IDictionary<string, UploadMediaEntity> uploadedMediaEntities)
        {
            mediaUploaded.OnNext(uploadedMediaEntities);
        }

        public void NotifySyncStarted()
        {
            syncStarted.OnNext(Unit.Default);
        }

        /// <summary>
        /// Called by the synchronisation when it has finished with the presentation.
        /// </summary>
        public void NotifySyncEvent(SyncEvent syncEvent)
        {
            syncEvents.OnNext(syncEvent);
        }

        /// <summary>
        /// Called when the editor reports the presentation loaded.
        /// </summary>
        public void SetEditorLoadingCompleted()
        {
            IsEditorLoadingCompleted = true;
        }

        private void SetSaveNeeded(ref bool field, bool value)
        {
            var saveNeededBefore = SaveNeeded;
            field = value;
            if (SaveNeeded != saveNeededBefore)
            {
                saveNeededStream.OnNext(SaveNeeded);
            }
        }
    }
}

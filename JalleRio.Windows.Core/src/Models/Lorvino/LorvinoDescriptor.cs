using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using Newtonsoft.Json;

namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// What the program knows of one presentation of the user: its ids, title, owner, versions and
    /// sync state. The store keeps it on disk as JSON beside the presentation's files; the runtime
    /// state of an open presentation (<see cref="LorvinoState"/>) is not stored.
    /// </summary>
    public class LorvinoDescriptor : INotifyPropertyChanged
    {
        private Lid lid;
        private Oid oid;
        private UserId ownerId;
        private string title;
        private string description;
        private string schemaVersion;
        private string thumbnailUrl;
        private string hash;
        private string uploadedHash;
        private uint? syncedVersion;
        private DesktopPrivacyLevel privacyLevel;
        private DateTime lastModifiedAt;
        private DateTime? onlineLastModifiedAt;
        private bool copyright;
        private bool canEdit;
        private bool isTemplateChooserVisible;
        private bool isLorvinoDescriptorDownloadedFromServer;
        private bool isDownloaded;
        private bool isRenamed;
        private bool forceSynchronization;
        private string fid;

        public LorvinoDescriptor()
        {
        }

        public LorvinoDescriptor(Lid lid)
        {
            this.lid = lid;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The local id; it names the presentation's folder in the user's storage.
        /// </summary>
        [JsonConverter(typeof(IdentifierJsonConverter))]
        public Lid Lid
        {
            get => lid;
            set => Set(ref lid, value);
        }

        /// <summary>
        /// The online id; null (or empty) while the presentation has no online copy.
        /// </summary>
        [JsonConverter(typeof(IdentifierJsonConverter))]
        public Oid Oid
        {
            get => oid;
            set => Set(ref oid, value);
        }

        [JsonConverter(typeof(IdentifierJsonConverter))]
        public UserId OwnerId
        {
            get => ownerId;
            set => Set(ref ownerId, value);
        }

        public string Title
        {
            get => title;
            set => Set(ref title, value);
        }

        public string Description
        {
            get => description;
            set => Set(ref description, value);
        }

        /// <summary>
        /// The version of the presentation xml's schema, e.g. "2".
        /// </summary>
        public string SchemaVersion
        {
            get => schemaVersion;
            set => Set(ref schemaVersion, value);
        }

        public string ThumbnailUrl
        {
            get => thumbnailUrl;
            set => Set(ref thumbnailUrl, value);
        }

        /// <summary>
        /// The content hash of the local xml.
        /// </summary>
        public string Hash
        {
            get => hash;
            set => Set(ref hash, value);
        }

        /// <summary>
        /// The content hash of the xml last uploaded (or downloaded); equal to <see cref="Hash"/>
        /// when the local copy has nothing to upload.
        /// </summary>
        public string UploadedHash
        {
            get => uploadedHash;
            set => Set(ref uploadedHash, value);
        }

        /// <summary>
        /// The online version the local copy was last synced with; null when it was never synced.
        /// </summary>
        public uint? SyncedVersion
        {
            get => syncedVersion;
            set => Set(ref syncedVersion, value);
        }

        /// <summary>
        /// The online version, 0 when the presentation was never synced.
        /// </summary>
        [JsonIgnore]
        public uint OnlineVersion => SyncedVersion ?? 0;

        public DesktopPrivacyLevel PrivacyLevel
        {
            get => privacyLevel;
            set => Set(ref privacyLevel, value);
        }

        /// <summary>
        /// The last modification, in Budapest local time like the backend's times.
        /// </summary>
        public DateTime LastModifiedAt
        {
            get => lastModifiedAt;
            set
            {
                if (Set(ref lastModifiedAt, value))
                {
                    OnPropertyChanged(nameof(LastModifiedAtUtc));
                }
            }
        }

        /// <summary>
        /// <see cref="LastModifiedAt"/> in UTC; DateTime.MinValue while it is not set.
        /// </summary>
        [JsonIgnore]
        public DateTime LastModifiedAtUtc =>
            LastModifiedAt == DateTime.MinValue ? DateTime.MinValue : LastModifiedAt.FromBudapestTimeZoneToUtc();

        /// <summary>
        /// The online copy's modification time (Budapest local time) as the online list last
        /// reported it; null when the presentation was not seen online.
        /// </summary>
        public DateTime? OnlineLastModifiedAt
        {
            get => onlineLastModifiedAt;
            set => Set(ref onlineLastModifiedAt, value);
        }

        public bool Copyright
        {
            get => copyright;
            set => Set(ref copyright, value);
        }

        /// <summary>
        /// The user may edit the presentation (owner, or invited as editor).
        /// </summary>
        public bool CanEdit
        {
            get => canEdit;
            set => Set(ref canEdit, value);
        }

        /// <summary>
        /// True while a new presentation still shows the template chooser, i.e. has no content the
        /// user chose yet.
        /// </summary>
        public bool IsTemplateChooserVisible
        {
            get => isTemplateChooserVisible;
            set => Set(ref isTemplateChooserVisible, value);
        }

        /// <summary>
        /// The descriptor's data came from (or was confirmed by) the server.
        /// </summary>
        public bool IsLorvinoDescriptorDownloadedFromServer
        {
            get => isLorvinoDescriptorDownloadedFromServer;
            set => Set(ref isLorvinoDescriptorDownloadedFromServer, value);
        }

        /// <summary>
        /// The presentation's content is on this computer.
        /// </summary>
        public bool IsDownloaded
        {
            get => isDownloaded;
            set => Set(ref isDownloaded, value);
        }

        /// <summary>
        /// The title was changed here and the online copy must be renamed too.
        /// </summary>
        public bool IsRenamed
        {
            get => isRenamed;
            set => Set(ref isRenamed, value);
        }

        /// <summary>
        /// The presentation must be synced even where the sync rules would skip it.
        /// </summary>
        public bool ForceSynchronization
        {
            get => forceSynchronization;
            set => Set(ref forceSynchronization, value);
        }

        /// <summary>
        /// The folder a new presentation was created in; the folder store adds it there once it
        /// is online.
        /// </summary>
        public string Fid
        {
            get => fid;
            set => Set(ref fid, value);
        }

        [JsonIgnore]
        public LorvinoState LorvinoState { get; } = new LorvinoState();

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

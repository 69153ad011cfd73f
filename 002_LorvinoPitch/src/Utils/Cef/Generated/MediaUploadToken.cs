/*
 * Identifies one media upload by its uploadId and carries its working data: file path and
 * extension, phase, error, result, conversion details and upload file. Only uploadId is serialized
 * by Json.NET, since every other member is marked JsonIgnore; SetError moves the token into the
 * error state.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.Tokens;
using JalleRio.Windows.Desktop.Utils.CEF.Models;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public class MediaUploadToken
    {
        public string uploadId;

        /// <summary>
        /// Generates a fresh ID as a GUID in N format, 32 hex digits without hyphens.
        /// </summary>
        public MediaUploadToken()
            : this(Guid.NewGuid().ToString("N"))
        {}

        public MediaUploadToken(string token)
        {
            this.uploadId = token;
        }



        //this is just an alias for uploadId -> conflict is caused by the fact that the uploadId is serialized 'as is'
        [JsonIgnore]
        public string Token { get { return uploadId; }}

        [JsonIgnore]
        public string Extension { get; set; }

        [JsonIgnore]
        public string FilePath { get; set; }

        /// <summary>
        /// Derived from FilePath on each read: the extension with its leading dot, empty when there
        /// is none, null when FilePath is null; for example C:\a\clip.mp4 gives .mp4.
        /// </summary>
        [JsonIgnore]
        public String FileExtension => Path.GetExtension(FilePath);

        [JsonIgnore]
        public bool IsTemporary { get; set; }

        [JsonIgnore]
        public bool IsFinalizeConversionRunning { get; set; }


        [JsonIgnore]
        public MediaUploadDataState State { get; set; }

        public enum MediaUploadDataState
        {
            OK,
            ERROR
        }

        [JsonIgnore]
        public MediaUploadPhase Phase { get; set; }

        [JsonIgnore]
        public MediaError Error { get; set; }

        [JsonIgnore]
        public MediaResult Result { get; set; }

        [JsonIgnore]
        public JToken Conversion { get; set; }

        [JsonIgnore]
        public MediaConversionToken ConversionProgressToken { get; set; }

        [JsonIgnore]
        public ConversionRequirement ConversionRequirement { get; set; }

        [JsonIgnore]
        public string CustomFormatParam { get; set; }

        [JsonIgnore]
        public EditorMediaUploadFile UploadFile { get; set; }

        /// <summary>
        /// Sets State and Error together so the error state carries its reason.
        /// </summary>
        public void SetError(MediaError error)
        {
            this.State = MediaUploadDataState.ERROR;
            this.Error = error;
        }
    }
}

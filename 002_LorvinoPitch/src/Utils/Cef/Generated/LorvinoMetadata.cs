// ReSharper disable once CheckNamespace
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    /// <summary>
    /// Plain data holder with public snake_case fields; nullable types let each value stay unset,
    /// as ToLorvinoMetadata leaves most of them.
    /// </summary>
    public class LorvinoMetadata
    {
        public string id;
        public string desktopId;
        public int? owner_id;
        public int? time_till_new;
        public string thumb_url;
        public string description;
        /// <summary>
        /// Held as an int rather than a bool; ToLorvinoMetadata writes 1 or 0 here.
        /// </summary>
        public int? copyright;
        public string title;
        public string modified_at;
        public string created_at;
        public string landing_url;
        public bool? showcase_prohibited;
        public bool? is_public;
        public string meta;
        public LorvinoOwner owner;
        public int? current_version;
        public int? quota_used;
        public string resource_uri;
        public string schema_version;
    }
}

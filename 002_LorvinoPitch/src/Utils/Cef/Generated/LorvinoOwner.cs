/*
 * Plain holder for a Lorvino owner's fields; ToLorvinoMetadata sets only id, copied from the
 * metadata's owner ID.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public class LorvinoOwner
    {
        public int? id;
        public string username;
        public string first_name;
        public string last_name;
        public string about_text;
        public string public_display_name;
        public bool? is_active;
        public string profile_url;
        public string resource_uri;
    }
}

/*
 * Flat data holder for one log entry. The field names keep their snake_case and leading-underscore
 * spellings, and @object escapes the C# keyword so that the field is named object.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
	public class LogRecord
	{
		public string logger;
		public string level_name;
		public int level_number;
		public string client_datetime;
		public string lorvino_oid;
		public int user_id;
		public int lorvino_owner_id;
		public string source;
		public string session_id;
		public string browser_id;
		public string platform;
		public string _category;
		public string @object;
		public string trigger;
		public string _action;
		public string app_version;
		public int sequence;
		public string schema_version;
		public string tracking_oid;
		public string organization_id;
		public string putma_id;
	}
}

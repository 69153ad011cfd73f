using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A template of the template list together with the JSON it was read from, so the list can
    /// be written back with the fields this model lacks.
    /// </summary>
    public class TemplateWithJson : Template
    {
        /// <summary>
        /// The key of the template in the list.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Set for an organisation's own template; empty for a public one.
        /// </summary>
        public string OrgId { get; set; }

        [JsonIgnore]
        public JToken OriginalJson { get; set; }

        /// <summary>
        /// Two templates are the same when their id and version are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is TemplateWithJson other && Id == other.Id && Version == other.Version;
        }

        public override int GetHashCode()
        {
            return (Id?.GetHashCode() ?? 0) ^ Version;
        }
    }
}

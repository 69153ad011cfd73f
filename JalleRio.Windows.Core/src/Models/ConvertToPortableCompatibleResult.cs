using JalleRio.Windows.Common.Pdom;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// A presentation's xml converted for the portable player, with its parsed form.
    /// </summary>
    public class ConvertToPortableCompatibleResult
    {
        public ConvertToPortableCompatibleResult(string xml, PdomObject pdomObject)
        {
            Xml = xml;
            PdomObject = pdomObject;
        }

        public string Xml { get; }

        public PdomObject PdomObject { get; }
    }
}

// Small working replacement for Squirrel.Windows' IReleaseEntry (Squirrel is not served here): one line of a RELEASES list.
using NuGet;

namespace Squirrel
{
    public interface IReleaseEntry
    {
        string SHA1 { get; }
        string Filename { get; }
        long Filesize { get; }
        bool IsDelta { get; }
        string EntryAsString { get; }
        SemanticVersion Version { get; }
    }
}

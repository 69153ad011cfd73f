// Small working replacement for Squirrel.Windows' IReleaseEntry (Squirrel is not served here): one line of a RELEASES list.
namespace Squirrel
{
    public interface IReleaseEntry
    {
        string Filename { get; }
    }
}

/*
 * Defines the clipboard access, which only puts text on it.
 */
namespace JalleRio.Windows.Core.Interfaces.Platform
{
    public interface IClipboard
    {
        void SetText(string text);
    }
}

/*
 * Holds a file path together with its raw byte content, both read-only.
 */
namespace Lorvino.Pitch.Utils.Cef
{
    public class CustomFileResult
    {
        public CustomFileResult(string path, byte[] data)
        {
            Path = path;
            Data = data;
        }

        public string Path { get; }
        public byte[] Data { get; }
    }

}

// Stand-in for Xilium.CefGlue's CefPostDataElement (CEF is not served here): one part of a request body.
namespace Xilium.CefGlue
{
    public sealed class CefPostDataElement
    {
        private byte[] bytes = new byte[0];
        private string file;

        public static CefPostDataElement Create() => new CefPostDataElement();

        public CefPostDataElementType ElementType { get; private set; }

        public long BytesCount => bytes.Length;

        public byte[] GetBytes() => (byte[]) bytes.Clone();

        public string GetFile() => file;

        public void SetToEmpty()
        {
            bytes = new byte[0];
            file = null;
            ElementType = CefPostDataElementType.Empty;
        }

        public void SetToBytes(byte[] data)
        {
            bytes = (byte[]) (data ?? new byte[0]).Clone();
            file = null;
            ElementType = CefPostDataElementType.Bytes;
        }

        public void SetToFile(string fileName)
        {
            bytes = new byte[0];
            file = fileName;
            ElementType = CefPostDataElementType.File;
        }
    }
}

// Stand-in for Xilium.CefGlue's CefPostDataElement (CEF is not served here): one part of a request body.
namespace Xilium.CefGlue
{
    public sealed class CefPostDataElement
    {
        private byte[] bytes = new byte[0];

        public CefPostDataElementType ElementType { get; private set; }

        public byte[] GetBytes() => (byte[]) bytes.Clone();

        public void SetToBytes(byte[] data)
        {
            bytes = (byte[]) (data ?? new byte[0]).Clone();
            ElementType = CefPostDataElementType.Bytes;
        }
    }
}

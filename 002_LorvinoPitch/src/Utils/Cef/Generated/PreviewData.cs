/*
 * Holder for four preview data strings.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public class PreviewData
    {
        public string data;
        public string data_1;
        public string data_2;
        public string data_3;
    }
}

/*
 * Status message for a mobile clicker connection; the error constructor fixes status to Error,
 * while the status constructor leaves error at its default.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public class MobileClickerConnectionStatus
    {
        public MobileClickerStatusMessage status;
        public MobileClickerError error;

        public MobileClickerConnectionStatus(MobileClickerStatusMessage status)
        {
            this.status = status;
        }

        public MobileClickerConnectionStatus(MobileClickerError error)
        {
            this.status = MobileClickerStatusMessage.Error;
            this.error = error;
        }
    }
}

/*
 * Install phase event; RunBackgroundUpdateAsync treats its first arrival as the download finished.
 */
namespace JalleRio.Windows.Desktop.Utils.Update
{
    public class InstallingUpdate : ApplicationUpdateEvent
    {
        public InstallingUpdate(double progressValue) : base(progressValue)
        {
        }
    }
}

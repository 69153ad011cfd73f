using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    public interface ILorvinoOpener
    {
        /// <summary>
        /// Opens the presentation in an editor window.
        /// </summary>
        void OpenLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor);
    }
}

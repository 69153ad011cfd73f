namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Asks for which systems a presentation is exported as a portable copy.
    /// </summary>
    public interface IExportPresentationDialogViewModel
    {
        string LorvinoTitle { get; }

        void Export();
    }
}

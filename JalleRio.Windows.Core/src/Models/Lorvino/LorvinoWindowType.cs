namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// The kind of window that belongs to one presentation.
    /// </summary>
    public enum LorvinoWindowType
    {
        MainWindow,
        PdfExport,
        PresenterView
    }
}

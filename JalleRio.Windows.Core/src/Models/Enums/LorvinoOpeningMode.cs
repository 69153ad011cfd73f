namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// Why and how a presentation is opened in the editor.
    /// </summary>
    public enum LorvinoOpeningMode
    {
        None,
        New,
        Edit,
        CreateLorvino,
        Preview,
        Present,
        PresentAndLorvinoEntranceAnimAllowed,
        Presenter,
        NewTabInPresenterMode,
        Live,
        Purchased,
        CreateFromTemplate = New,
        Presentation = Presenter
    }
}

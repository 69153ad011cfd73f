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
        CreateFromTemplate,
        Preview,
        Present,
        PresentAndLorvinoEntranceAnimAllowed,
        Presentation,
        Presenter,
        NewTabInPresenterMode,
        Live,
        Purchased
    }
}

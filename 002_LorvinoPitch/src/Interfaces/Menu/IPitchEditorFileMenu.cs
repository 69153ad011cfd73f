namespace Lorvino.Pitch.Interfaces.Menu
{
    /// <summary>
    /// File menu of an editor window.
    /// </summary>
    public interface IPitchEditorFileMenu : IPitchMenu
    {
    }
}

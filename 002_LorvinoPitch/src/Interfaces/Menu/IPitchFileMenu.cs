namespace Lorvino.Pitch.Interfaces.Menu
{
    /// <summary>
    /// File menu of the main window.
    /// </summary>
    public interface IPitchFileMenu : IPitchMenu
    {
    }
}

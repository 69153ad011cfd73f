namespace Lorvino.Pitch.Interfaces.Menu
{
    /// <summary>
    /// Menu bar of the main window.
    /// </summary>
    public interface IPitchShellMenuBar : IPitchMenuBar
    {
    }
}

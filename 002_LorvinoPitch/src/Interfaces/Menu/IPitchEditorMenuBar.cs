namespace Lorvino.Pitch.Interfaces.Menu
{
    /// <summary>
    /// Menu bar of an editor window: its own menus plus the ones the editor generates.
    /// </summary>
    public interface IPitchEditorMenuBar : IPitchMenuBarWithGeneratedItems
    {
    }
}

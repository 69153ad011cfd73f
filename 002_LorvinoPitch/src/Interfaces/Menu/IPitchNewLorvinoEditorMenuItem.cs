namespace Lorvino.Pitch.Interfaces.Menu
{
    /// <summary>
    /// The "new presentation" item of an editor window's file menu.
    /// </summary>
    public interface IPitchNewLorvinoEditorMenuItem : IPitchNewLorvinoMenuItem
    {
    }
}

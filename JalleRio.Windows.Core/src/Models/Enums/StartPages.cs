namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The first page of the start screen.
    /// </summary>
    public enum StartPages
    {
        LoginPage
    }
}

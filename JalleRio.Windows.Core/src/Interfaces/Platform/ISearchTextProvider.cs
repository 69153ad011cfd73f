namespace JalleRio.Windows.Core.Interfaces.Platform
{
    public interface ISearchTextProvider
    {
        /// <summary>
        /// Moves the keyboard focus to the search box.
        /// </summary>
        void FocusSearchText();
    }
}

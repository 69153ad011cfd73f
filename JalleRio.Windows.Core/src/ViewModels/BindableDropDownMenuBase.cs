namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// A drop-down menu of a menu bar; the derived menus hold the items.
    /// </summary>
    public abstract class BindableDropDownMenuBase : ViewModelBase
    {
        private string text;

        /// <summary>
        /// The menu's caption.
        /// </summary>
        public string Text
        {
            get => text;
            set => Set(ref text, value);
        }
    }
}

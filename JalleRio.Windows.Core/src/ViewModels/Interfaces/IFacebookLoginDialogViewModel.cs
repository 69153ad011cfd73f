namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The Facebook sign-in dialog; the login page takes it but this product never shows it.
    /// </summary>
    public interface IFacebookLoginDialogViewModel
    {
    }
}

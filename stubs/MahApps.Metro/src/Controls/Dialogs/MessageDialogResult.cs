// Stand-in for MahApps.Metro's dialog namespace (not served here): the result of a Metro message dialog; the program only imports the namespace.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogResult
    {
    }
}

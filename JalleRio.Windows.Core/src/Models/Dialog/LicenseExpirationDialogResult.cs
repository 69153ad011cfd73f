/*
 * Holds the action the user chose in the license expiration dialog.
 */
using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.Models.Dialog
{
    public class LicenseExpirationDialogResult : DialogResult
    {
        public LicenseDialogUserAction SelectedAction { get; set; }
    }
}

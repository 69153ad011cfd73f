/*
 * Dialog result that carries which privacy action the user chose.
 */
namespace JalleRio.Windows.Core.Models.Dialog
{
    public class PitchPrivacyDialogResult : DialogResult
    {
        public PitchPrivacyUserAction Action { get; set; }
    }
}

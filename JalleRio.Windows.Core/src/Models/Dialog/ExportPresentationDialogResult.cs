using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.Models.Dialog
{
    /// <summary>
    /// The choices made in the export-presentation dialog.
    /// </summary>
    public class ExportPresentationDialogResult : DialogResult
    {
        /// <summary>
        /// False when the dialog was cancelled; nothing is exported then.
        /// </summary>
        public bool IsExportSelected { get; set; }

        public PortableTargetType TargetTypes { get; set; }
    }
}

/*
 * Collects a choice of Windows and Mac targets in two flags and ends the dialog with Accept only
 * from Export, and only when at least one target is ticked. CreateNewResult joins the flags into a
 * PortableTargetType set and reports export as selected only for Accept with a non-empty set.
 * Escape, closing the window and Dispose end with Close, so they report no export while still
 * carrying the ticked targets. The texts are read from the translation manager on each get, so
 * InitializeUI has nothing to set.
 */
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels.Dialogs
{
    /// <summary>
    /// Asks for which systems (Windows, Mac) a presentation is exported as a portable copy.
    /// <see cref="Export"/> ends it with the selected systems; closing ends it without export.
    /// </summary>
    public abstract class ExportPresentationDialogViewModel : DialogViewModelBase<ExportPresentationDialogResult, CommonUserAction>, IExportPresentationDialogViewModel
    {
        protected readonly ITranslationManager translationManager;

        private bool isWindowsSelected;
        private bool isMacSelected;

        protected ExportPresentationDialogViewModel(ITranslationManager translationManager, ILocalizationManager localizationManager)
            : base(localizationManager)
        {
            this.translationManager = translationManager;
        }

        public abstract string LorvinoTitle { get; }

        public override WindowId ParentWindowId => WindowId.MainWindow;

        public bool IsWindowsSelected
        {
            get => isWindowsSelected;
            set
            {
                // Set returns true only when the value changed; CanExport depends on both flags,
                // so it is raised again here, and by the Can-prefix convention it enables or
                // disables the Export action.
                if (Set(ref isWindowsSelected, value))
                {
                    NotifyOfPropertyChange(nameof(CanExport));
                }
            }
        }

        public bool IsMacSelected
        {
            get => isMacSelected;
            set
            {
                if (Set(ref isMacSelected, value))
                {
                    NotifyOfPropertyChange(nameof(CanExport));
                }
            }
        }

        /// <summary>
        /// Both false gives false; either one ticked gives true.
        /// </summary>
        public bool CanExport => IsWindowsSelected || IsMacSelected;

        /// <summary>
        /// The texts of the dialog's elements of the same name.
        /// </summary>
        public string DescriptionTextBlock => translationManager.GetTranslation("ExportPresentationDescription");

        public string WarningTextBlock => translationManager.GetTranslation("ExportPresentationWarning");

        public string ErrorTitleTextBlock => translationManager.GetTranslation("ExportPresentationErrorTitle");

        public string ErrorDescriptionTextBlock => translationManager.GetTranslation("ExportPresentationErrorDescription");

        public string CancelButton => translationManager.GetTranslation("CancelButton");

        public void Export()
        {
            // Checked again because Export can be called without the guard, for example from code;
            // with nothing ticked the dialog stays open.
            if (CanExport)
            {
                DialogResult = CommonUserAction.Accept;
            }
        }

        public override ExportPresentationDialogResult CreateNewResult(CommonUserAction userAction)
        {
            // Windows alone gives Windows | None; both give Windows | Mac.
            var targetTypes = (IsWindowsSelected ? PortableTargetType.Windows : PortableTargetType.None)
                              | (IsMacSelected ? PortableTargetType.Mac : PortableTargetType.None);
            // The set is reported even when the dialog ends with Close, but IsExportSelected is
            // then false.
            return new ExportPresentationDialogResult
            {
                IsExportSelected = userAction == CommonUserAction.Accept && targetTypes != PortableTargetType.None,
                TargetTypes = targetTypes,
                IsDialogClosedUsingTheKeyboard = IsDialogClosedUsingTheKeyboard
            };
        }

        /// <summary>
        /// Left empty: the texts are properties computed on read.
        /// </summary>
        protected override void InitializeUI()
        {
        }
    }
}

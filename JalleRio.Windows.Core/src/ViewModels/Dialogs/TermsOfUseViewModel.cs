/*
 * Builds the terms-of-use dialog. The constructor fills in the title, the text, the product image
 * and the accept and decline button captions from translations. CreateNewResult turns the user's
 * closing action into a boolean result and logs a confirm or cancel event for the dialog.
 */
using System;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.ViewModels.Dialogs
{
    /// <summary>
    /// Asks the user to accept the terms of use; the result is true when they are accepted.
    /// </summary>
    public abstract class TermsOfUseViewModel : CommonDialogViewModel<bool>, ITermsOfUseDialogViewModel
    {
        private readonly IStructuredLogging structuredLogging;

        protected TermsOfUseViewModel(ITranslationManager translationManager, ILocalizationManager localizationManager,
            IStructuredLogging structuredLogging, IUriNavigator uriNavigator)
            : base(translationManager, localizationManager)
        {
            this.structuredLogging = structuredLogging;
            // InitializeUI runs from the constructor, so a subclass's LargeImageUri is read before
            // that subclass's own constructor body has run, and it must not rely on anything that
            // body sets.
            InitializeUI();
        }

        public override WindowId ParentWindowId => WindowId.MainWindow;

        /// <summary>
        /// The product image shown at the top of the dialog.
        /// </summary>
        protected abstract Uri LargeImageUri { get; }

        public override bool CreateNewResult(CommonUserAction userAction)
        {
            // Only Button1Click and Accept count as acceptance; every other action returns false
            // and is logged as Cancel.
            var accepted = userAction == CommonUserAction.Button1Click || userAction == CommonUserAction.Accept;
            structuredLogging.Log(accepted ? ActionLogFieldValues.Confirm : ActionLogFieldValues.Cancel, ObjectLogFieldValues.TermsOfUseDialog);
            return accepted;
        }

        protected override void InitializeUI()
        {
            LargeImage = LargeImageUri;
            DialogTitle = translationManager.GetTranslation("TermsOfUseTitle");
            FirstTextLine = translationManager.GetTranslation("TermsOfUseText");
            // SecondTextLine is set to null so that only the first line of text appears.
            SecondTextLine = null;

            IsDefaultButtonAvailable = true;
            DefaultButtonText = translationManager.GetTranslation("TermsOfUseAccept");

            IsFallbackButtonAvailable = true;
            FallbackButtonText = translationManager.GetTranslation("TermsOfUseDecline");
        }
    }
}

using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Base.Utils.Lorvino
{
    /// <summary>
    /// Sharing a presentation with collaborators: the share dialog is shown over the main window
    /// or over the presentation's editor, and the program evaluates what the user did in it.
    /// </summary>
    public abstract class LorvinoShareFunctionalityBase : ILorvinoShareFunctionality
    {
        protected LorvinoShareFunctionalityBase(IHomeScreenLoggingHelper homeScreenLoggingHelper,
            IDialogDisplayer dialogDisplayer, ILorvinoWindowManager lorvinoWindowManager)
        {
            DialogDisplayer = dialogDisplayer;
        }

        protected IDialogDisplayer DialogDisplayer { get; }

        public abstract bool IsAvailable { get; }

        public abstract Task ShareLorvinoAsync(LorvinoDescriptor lorvinoDescriptor);

        public abstract void ShareLorvinoInEditor(LorvinoDescriptor lorvinoDescriptor, ShareSection initialShareSection);

        public abstract Task EvaluateShareResultAsync(LorvinoDescriptor lorvinoDescriptor, ShareDialogUserAction action, bool showedInEditor);

        /// <summary>
        /// Shares from the main window: shows the share dialog over the main window, opened at the
        /// given section, and evaluates the user's action.
        /// </summary>
        protected virtual async Task ShareLorvinoAsync(LorvinoDescriptor lorvinoDescriptor, ShareSection initialShareSection)
        {
            var result = await DialogDisplayer.ShowShareDialogInMainWindowAsync(lorvinoDescriptor, initialShareSection);
            await EvaluateShareResultAsync(lorvinoDescriptor, result.Action, false);
        }
    }
}

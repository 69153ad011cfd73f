using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Creates the local presentation a "new presentation" command starts from.
    /// </summary>
    public abstract class NewLorvinoCreatorBase : INewLorvinoCreator
    {
        private readonly ILorvinoStore lorvinoStore;
        private readonly IStructuredLogging structuredLogging;

        protected NewLorvinoCreatorBase(
            ILorvinoStore lorvinoStore,
            ILorvinoListViewModel lorvinoListViewModel,
            ISchedulerHelper schedulerHelper,
            IStructuredLogging structuredLogging)
        {
            this.lorvinoStore = lorvinoStore;
            this.structuredLogging = structuredLogging;
        }

        public abstract Task CreateNewLorvinoAsync();

        public virtual void LogSelectedFromMenu()
        {
            structuredLogging
                .CreateLogEntry(ActionLogFieldValues.Click, ObjectLogFieldValues.New, TriggerLogFieldValues.MainMenuUser)
                .Log();
        }

        /// <summary>
        /// A new editable presentation, stored, that the editor opens with the template chooser
        /// when <paramref name="showTemplateChooser"/> is set; <paramref name="fid"/> is the folder
        /// it is to be put in. Null when it could not be stored.
        /// </summary>
        protected virtual async Task<LorvinoDescriptor> CreateNewLorvinoDescriptorAsync(bool showTemplateChooser, string fid)
        {
            var lorvinoDescriptor = await lorvinoStore.CreateNewLocalLorvino();
            if (lorvinoDescriptor == null)
            {
                return null;
            }

            lorvinoDescriptor.IsTemplateChooserVisible = showTemplateChooser;
            lorvinoDescriptor.CanEdit = true;
            lorvinoDescriptor.Fid = fid;
            return await lorvinoStore.SaveLorvinoDescriptorAsync(lorvinoDescriptor) ? lorvinoDescriptor : null;
        }

        /// <summary>
        /// A new presentation has unsaved content from the start, so closing its editor saves it
        /// (and its preview) instead of dropping it.
        /// </summary>
        protected virtual void SetEditorClosingAndSavingBehaviour(LorvinoDescriptor lorvinoDescriptor)
        {
            lorvinoDescriptor.LorvinoState.XmlSaveNeeded = true;
            lorvinoDescriptor.LorvinoState.PreviewSaveNeeded = true;
        }
    }
}

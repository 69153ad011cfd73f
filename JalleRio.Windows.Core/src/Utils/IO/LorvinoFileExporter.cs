using System;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Core.Utils.IO
{
    /// <summary>
    /// Exports a presentation to a file the user picks: asks for the path, creates the file off the
    /// UI thread, then shows it in Explorer or lets the product handle the failure.
    /// </summary>
    /// <typeparam name="T">The export's options.</typeparam>
    public abstract class LorvinoFileExporter<T>
        where T : LorvinoFileExportOptions
    {
        private readonly IViewManager viewManager;
        private readonly IUriNavigator uriNavigator;
        private readonly ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter;

        protected LorvinoFileExporter(
            IViewManager viewManager,
            IUriNavigator uriNavigator,
            ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter,
            I18n i18n,
            IExportLoggingHelper exportLoggingHelper,
            ISchedulerHelper schedulerHelper)
        {
            this.viewManager = viewManager;
            this.uriNavigator = uriNavigator;
            this.exportStatusViewModelGetter = exportStatusViewModelGetter;
        }

        public abstract ExportType ExportType { get; }

        /// <summary>
        /// The file extension with its dot, e.g. ".pbizw".
        /// </summary>
        public abstract string Extension { get; }

        /// <summary>
        /// The name of the file type in the save dialog.
        /// </summary>
        public abstract I18nString GetFilterName();

        public abstract T CreateExportOptions(LorvinoDescriptor lorvinoDescriptor, string selectedFilePath);

        public abstract Task<ExportFileCreationResult> CreateLorvinoFileAsync(T options);

        public abstract Task HandleExportFailureAsync(LorvinoDescriptor lorvinoDescriptor, T exportOptions, ExportFileCreationResult result);

        public IExportStatusViewModel GetStatusViewModel(LorvinoDescriptor lorvinoDescriptor)
        {
            return exportStatusViewModelGetter.GetViewModel(lorvinoDescriptor.Lid);
        }

        /// <summary>
        /// Does nothing when the user cancels the save dialog.
        /// </summary>
        public async Task ExportLorvinoFileAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            var filter = $"{GetFilterName()?.Value} (*{Extension})|*{Extension}";
            var selectedFilePath = viewManager.PromptUserFileSaveSelection(WindowId.MainWindow, filter, lorvinoDescriptor.Title);
            if (string.IsNullOrEmpty(selectedFilePath))
            {
                return;
            }

            var options = CreateExportOptions(lorvinoDescriptor, selectedFilePath);
            GetStatusViewModel(lorvinoDescriptor).ExportState = FunctionalityProgressState.None;

            ExportFileCreationResult result;
            try
            {
                result = await Task.Run(() => CreateLorvinoFileAsync(options));
            }
            catch (Exception)
            {
                result = new ExportFileCreationResult(false);
            }

            if (result != null && result.IsSuccessful)
            {
                uriNavigator.TrySelectInExplorer(options.FileName);
                return;
            }

            await HandleExportFailureAsync(lorvinoDescriptor, options, result ?? new ExportFileCreationResult(false));
        }
    }
}

/*
 * Connects the pbiz archive creator to the generic LorvinoFileExporter base, which runs the export
 * flow. This class supplies the export type, the ".pbizw" extension, the file filter name and the
 * export options. CreateLorvinoFileAsync runs the synchronous creator and wraps its result in a
 * completed task. On failure, the descriptor's status view model is marked Failed and a message
 * stripe offers Cancel or Retry. Retry starts the whole export again through ExportToPbizAsync.
 */
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.Utils.IO;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Utils.IO
{
	public class PbizFileExporter : LorvinoFileExporter<LorvinoFileExportOptions>, IPbizFileExporter
	{
		private readonly IPbizFileCreator pbizFileCreator;
		private readonly I18n i18n;
		private readonly IPitchDialogDisplayer dialogDisplayer;

		public PbizFileExporter(
			IPbizFileCreator pbizFileCreator,
			IViewManager viewManager,
			IUriNavigator uriNavigator,
			ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid> exportStatusViewModelGetter,
			I18n i18n,
			IExportLoggingHelper exportLoggingHelper,
			ISchedulerHelper schedulerHelper,
			IPitchDialogDisplayer dialogDisplayer
			)
			: base(viewManager, uriNavigator, exportStatusViewModelGetter, i18n, exportLoggingHelper, schedulerHelper)
		{
			this.i18n = i18n;
			this.pbizFileCreator = pbizFileCreator;
			this.dialogDisplayer = dialogDisplayer;
		}

		/// <summary>
		/// This exporter reports itself as available in every case.
		/// </summary>
		public bool IsAvailable => true;

		public override ExportType ExportType => ExportType.PbizFile;

		public override string Extension => ".pbizw";

		public LorvinoDescriptor LorvinoDescriptor { get; set; }

		public virtual async Task ExportToPbizAsync(LorvinoDescriptor lorvinoDescriptor)
		{
			// The base class's ExportLorvinoFileAsync drives the export and calls the overrides
			// below.
			await ExportLorvinoFileAsync(lorvinoDescriptor);
		}

		public override I18nString GetFilterName()
		{
			return i18n.PbizFileFilter;
		}

		public override LorvinoFileExportOptions CreateExportOptions(LorvinoDescriptor lorvinoDescriptor, string selectedFilePath)
		{
			// Passing Extension lets the options carry ".pbizw"; the creator also forces that
			// extension on the path it saves to.
			return new LorvinoFileExportOptions(lorvinoDescriptor, selectedFilePath, Extension);
		}

		public override Task<ExportFileCreationResult> CreateLorvinoFileAsync(LorvinoFileExportOptions options)
		{
			// The archive is built on the calling thread before the task is returned, and
			// options.FileName is used as the target path.
			return Task.FromResult(pbizFileCreator.CreatePbizFile(options.LorvinoDescriptor, options.FileName));
		}

		public async override Task HandleExportFailureAsync(LorvinoDescriptor lorvinoDescriptor, LorvinoFileExportOptions exportOptions, ExportFileCreationResult result)
		{
			// The state is set to Failed before the dialog appears, so the status shows the
			// failure while the user decides.
			GetStatusViewModel(lorvinoDescriptor).ExportState = FunctionalityProgressState.Failed;

			var dialogResult = await dialogDisplayer.ShowMessageStripeAsync(i18n.PbizErrorDescription, i18n.PbizErrorTitle)
				.WithCancelButton(i18n.CancelButton)
				.WithDefaultButton(i18n.RetryButton);

			// A retry calls the full export again from inside this handler, so repeated failures
			// and retries nest in one call chain until the user cancels or an export succeeds.
			if (dialogResult.IsDefaultSelected)
			{
				await ExportToPbizAsync(lorvinoDescriptor);
			}
		}
	}
}

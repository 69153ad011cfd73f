/*
 * Drives a window that exports a presentation to PDF. Initialize builds a dedicated editor view
 * model; Export asks for a save path, then subscribes on the UI scheduler to the observable from
 * CreatePdfExportStream, which waits for the editor's PDF engine, runs the export and yields the
 * final bytes, which are then written to disk. Page progress lands in Progress and a timer feeds
 * FakeEditorLoadingProgress; ProgressValue merges both into one 0–100 figure. A cancellation
 * source owned by the instance, linked with a view-closing coordinator token, stops a running
 * export when the window closes, and closing during an export first asks for confirmation.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;

namespace Lorvino.Pitch.ViewModels
{
	public class PitchPdfExportViewModel : ScreenBase, IPitchPdfExportViewModel
	{
		private readonly IStructuredLogging structuredLogging;
		private readonly IPitchViewManager viewManager;
		private readonly IFileManager fileManager;
		private readonly IPitchDialogDisplayer dialogDisplayer;
		private readonly IPitchViewModelFactory viewModelFactory;
		private readonly IDialogStackViewModel dialogStackViewModel;
		private readonly ILocalCancellationCoordinator localCancellationCoordinator;
		private readonly I18n i18n;
		private readonly ISchedulerHelper schedulerHelper;
		private readonly IUriNavigator uriNavigator;
		private readonly IPreferencesDataStorage preferencesDataStorage;
		/// <summary>
		/// With a 100 ms tick the timer is limited to 15000 / 100 = 150 ticks, so the simulated
		/// loading fraction stops at 149 * 100 / 15000 ≈ 0.993.
		/// </summary>
		private const int MAXIMUM_LOAD_TIME_MILLISECONDS = 15000;
		private const int FAKE_PROGRESS_INTERVAL_MILLISECONDS = 100;
		/// <summary>
		/// The bar is split into 0–20 for editor loading and 20–95 for page rendering; 100 is shown
		/// only once the file is saved.
		/// </summary>
		private const int EDITOR_LOADED_PERCENCTAGE = 20;
		private const int PDF_CREATED_PERCENTAGE = 95;

		private LorvinoDescriptor lorvinoDescriptor;
		private bool linesVisible;
		private bool isExporting;
		private PdfExportProgress progress;
		private string selectedSavePath;
		private IPitchEditorViewModel editorViewModel;
		private PdfExportErrorType errorMessage;
		/// <summary>
		/// Cancelled only in HandleEditorClosing; Export links it with the coordinator token, so
		/// either one stops the stream.
		/// </summary>
		private readonly CancellationTokenSource exportCancellationTokenSource;
		private bool isExportFinished;
		/// <summary>
		/// A fraction from 0 to 1 of the assumed editor load time, driven by a timer rather than
		/// measured.
		/// </summary>
		private double fakeEditorLoadingProgress;

		public PitchPdfExportViewModel(IStructuredLogging structuredLogging,
			IPitchViewManager viewManager,
			IFileManager fileManager,
			IPitchDialogDisplayer dialogDisplayer,
			IPitchViewModelFactory viewModelFactory,
			IDialogStackViewModel dialogStackViewModel,
			ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory,
			I18n i18n,
			ISchedulerHelper schedulerHelper,
			IUriNavigator uriNavigator,
			IPreferencesDataStorage preferencesDataStorage)
		{
			this.structuredLogging = structuredLogging;
			this.viewManager = viewManager;
			this.fileManager = fileManager;
			this.dialogDisplayer = dialogDisplayer;
			this.viewModelFactory = viewModelFactory;
			this.dialogStackViewModel = dialogStackViewModel;
			this.i18n = i18n;
			this.schedulerHelper = schedulerHelper;
			this.uriNavigator = uriNavigator;
			this.preferencesDataStorage = preferencesDataStorage;

			localCancellationCoordinator = localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(CancellationReason.ViewClosing);
			exportCancellationTokenSource = new CancellationTokenSource();
		}

		/// <summary>
		/// Before Initialize the descriptor is null, so a null Lid is passed.
		/// </summary>
		public WindowId WindowId => WindowId.CreatePdfExportWindowId(LorvinoDescriptor?.Lid);

		public LorvinoDescriptor LorvinoDescriptor
		{
			get => lorvinoDescriptor;
			private set
			{
				if (lorvinoDescriptor == value)
				{
					return;
				}
				lorvinoDescriptor = value;
				NotifyOfPropertyChange(nameof(LorvinoDescriptor));
			}
		}

		public IPitchEditorViewModel EditorViewModel
		{
			get => editorViewModel;
			private set
			{
				if (editorViewModel == value)
				{
					return;
				}
				editorViewModel = value;
				NotifyOfPropertyChange(nameof(EditorViewModel));
			}
		}

		public bool IsExporting
		{
			get => isExporting;
			private set
			{
				if (isExporting == value)
				{
					return;
				}
				isExporting = value;
				NotifyOfPropertyChange(nameof(IsExporting));
				// IsExportStarted and ProgressValue are derived from this flag, so their bindings
				// are notified as well.
				NotifyOfPropertyChange(nameof(IsExportStarted));
				NotifyOfPropertyChange(nameof(ProgressValue));
			}
		}

		/// <summary>
		/// Stays true after a successful save or a failure, and becomes false only when all three
		/// sources are cleared, as ConfirmCloseAsync does.
		/// </summary>
		public bool IsExportStarted => IsExporting || IsExportFinished || HasError;

		public bool HasError => ErrorMessage != PdfExportErrorType.None;

		public PdfExportErrorType ErrorMessage
		{
			get => errorMessage;
			private set
			{
				if (errorMessage == value)
				{
					return;
				}
				errorMessage = value;
				NotifyOfPropertyChange(nameof(ErrorMessage));
				NotifyOfPropertyChange(nameof(HasError));
				NotifyOfPropertyChange(nameof(IsExportStarted));
				NotifyOfPropertyChange(nameof(ProgressValue));
			}
		}

		public bool AreLinesVisible
		{
			get => linesVisible;
			set
			{
				if (linesVisible == value)
				{
					return;
				}
				linesVisible = value;
				NotifyOfPropertyChange(nameof(AreLinesVisible));
			}
		}

		public PdfExportProgress Progress
		{
			get => progress;
			private set
			{
				if (progress == value)
				{
					return;
				}
				progress = value;
				NotifyOfPropertyChange(nameof(Progress));
				NotifyOfPropertyChange(nameof(ProgressValue));
			}
		}

		private double FakeEditorLoadingProgress
		{
			get => fakeEditorLoadingProgress;
			set
			{
				if (fakeEditorLoadingProgress == value)
				{
					return;
				}

				fakeEditorLoadingProgress = value;
				NotifyOfPropertyChange(nameof(FakeEditorLoadingProgress));
				NotifyOfPropertyChange(nameof(ProgressValue));
			}
		}

		/// <summary>
		/// While no page count is known, the simulated loading fraction is scaled to 0–20 (0.5
		/// gives 10). Once pages are known, the processed share is mapped onto 20–95, and a saved
		/// file gives 100.
		/// </summary>
		public double ProgressValue
		{
			get
			{
				if (Progress == null || Progress.PagesTotal == 0)
				{
					if (IsExportStarted == false)
					{
						return 0;
					}

					return FakeEditorLoadingProgress * EDITOR_LOADED_PERCENCTAGE;
				}
				if (IsExportFinished)
				{
					return 100;
				}
				// Example: 3 of 10 pages gives (int)(0.3 * 75) = 22, plus 20 = 42; the cast
				// truncates before the offset is added.
				return ((int)(((double)Progress.PagesProcessed / Progress.PagesTotal) * (PDF_CREATED_PERCENTAGE - EDITOR_LOADED_PERCENCTAGE))) + EDITOR_LOADED_PERCENCTAGE;
			}
		}

		public bool IsExportFinished
		{
			get => isExportFinished;
			private set
			{
				if (isExportFinished == value)
				{
					return;
				}
				isExportFinished = value;
				NotifyOfPropertyChange(nameof(IsExportFinished));
				NotifyOfPropertyChange(nameof(IsExportStarted));
				NotifyOfPropertyChange(nameof(ProgressValue));
			}
		}
		public IDialogStackViewModel DialogStackViewModel => dialogStackViewModel;

		/// <summary>
		/// The export renders the presentation in an editor of its own. It is opened in Purchased
		/// mode, the one mode in which the editor allows a PDF export, only when the signed-in
		/// account's licence is held, not expired and not a trial; otherwise the editor refuses.
		/// </summary>
		public void Initialize(LorvinoDescriptor lorvinoDescriptor)
		{
			LorvinoDescriptor = lorvinoDescriptor;
			// The factory returns an IEditorViewModel; the cast throws InvalidCastException if it
			// is not the pitch editor.
			var exportEditorViewModel = (IPitchEditorViewModel)viewModelFactory.Create<IEditorViewModel>();
			exportEditorViewModel.LorvinoDescriptor = lorvinoDescriptor;
			var licence = preferencesDataStorage.UserAccount?.EffectiveLicenseInformation;
			if (licence != null && licence.IsEnabled && !licence.IsExpired && !licence.IsInTrial)
			{
				exportEditorViewModel.OpeningMode = JalleRio.Windows.Core.Models.Enums.LorvinoOpeningMode.Purchased;
			}
			EditorViewModel = exportEditorViewModel;
		}

		public void Export()
		{
			structuredLogging.CreateLogEntry(ActionLogFieldValues.ExportPdf, ObjectLogFieldValues.PdfExport, TriggerLogFieldValues.UserClick)
				.WithFeature(FeatureLogFieldValues.Pitch)
				.AddField("lines_visible", linesVisible)
				.WithLorvinoIds(lorvinoDescriptor).Log();

			// SelectPathToSave fills selectedSavePath; a null or blank path ends Export here
			// without changing any progress state.
			SelectPathToSave();

			if (string.IsNullOrWhiteSpace(selectedSavePath))
			{
				return;
			}

			HandleExportStarted();
			// Clearing a previous error lets a retry start from a clean state.
			ErrorMessage = PdfExportErrorType.None;
			// Disposed in the Finally below, which runs when the stream completes, fails or is
			// unsubscribed through this token.
			var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(exportCancellationTokenSource.Token, localCancellationCoordinator.Token);
			// ObserveOn moves results and errors to the UI scheduler, so the property changes they
			// cause and the file write run there.
			CreatePdfExportStream(linkedSource.Token)
				.ObserveOn(schedulerHelper.UIScheduler)
				.Finally(() =>
				{
					HandleExportFinished();
					linkedSource.Dispose();
				})
				.Subscribe(
					async result => await HandlePdfResultReceivedAsync(result),
					HandleError,
					linkedSource.Token);
		}

		private void SelectPathToSave()
		{
			var fileExtensionFilter = i18n.GetTranslatedFileExtensionFilter("*.pdf");
			// The presentation title is passed as the suggested file name. The export window is
			// opened whether or not a path was chosen.
			selectedSavePath = viewManager.PromptUserFileSaveSelection(WindowId, fileExtensionFilter, LorvinoDescriptor.Title);
			viewManager.OpenPdfExportWindow(LorvinoDescriptor);
		}

		private void HandleExportStarted()
		{
			IsExporting = true;
			structuredLogging.CreateLogEntry(ActionLogFieldValues.ExportPdf, ObjectLogFieldValues.PdfExport, TriggerLogFieldValues.UserClick)
				.AddField("lines_visible", linesVisible)
				.WithFeature(FeatureLogFieldValues.Pitch)
				.WithLorvinoIds(lorvinoDescriptor).Log();
		}

		/// <summary>
		/// Receives the single byte array from the result stream. IsExportFinished follows the
		/// write outcome, so a failed write leaves the bar short of 100 and sets SaveFailed
		/// instead.
		/// </summary>
		private async Task HandlePdfResultReceivedAsync(byte[] result)
		{
			structuredLogging.CreateLogEntry(ActionLogFieldValues.CreatePdf, ObjectLogFieldValues.PdfExport, TriggerLogFieldValues.FeatureAction)
				.WithFeature(FeatureLogFieldValues.Pitch)
				.WithLorvinoIds(lorvinoDescriptor)
				.LogWithStatus(StatusLogFieldValues.Success);

			bool succeeded = await fileManager.WriteFileAsync(selectedSavePath, result);
			IsExportFinished = succeeded;
			if (!succeeded)
			{
				ErrorMessage = PdfExportErrorType.SaveFailed;
			}

			structuredLogging.CreateLogEntry(ActionLogFieldValues.Save, ObjectLogFieldValues.PdfExport, TriggerLogFieldValues.FeatureAction)
				.WithFeature(FeatureLogFieldValues.Pitch)
				.WithLorvinoIds(lorvinoDescriptor)
				.LogWithStatus(succeeded);
		}

		/// <summary>
		/// Receives any error from the export stream, including the editor refusing to start.
		/// IsExporting is reset separately by the Finally in Export.
		/// </summary>
		private void HandleError(Exception exception)
		{
			ErrorMessage = PdfExportErrorType.ExportFailed;
			structuredLogging.CreateLogEntry(ActionLogFieldValues.CreatePdf, ObjectLogFieldValues.PdfExport, TriggerLogFieldValues.FeatureAction)
				.WithErrorMessage(exception.Message)
				.WithFeature(FeatureLogFieldValues.Pitch)
				.WithLorvinoIds(lorvinoDescriptor)
				.LogWithStatus(StatusLogFieldValues.Error);
		}

		/// <summary>
		/// Runs from the Finally in Export on every way the stream can end.
		/// </summary>
		private void HandleExportFinished()
		{
			viewManager.ActivateWindowOnTaskbar(this);
			IsExporting = false;
		}

		/// <summary>
		/// One published source feeds three consumers: the progress handler, the stop signal for
		/// the loading timer, and the result stream. Connecting it last ensures all three are
		/// attached before anything is emitted, and cancelling the token disconnects it.
		/// </summary>
		private IObservable<byte[]> CreatePdfExportStream(CancellationToken cancellationToken)
		{
			var subscription = new SingleAssignmentDisposable();

			var exportedPdfStream = Observable
				.Concat(
					EditorViewModel.IsPdfEngineInitialized.TakeFirst(initialized => initialized).Select(_ => new PdfExportProgress(isInitializing: false)),
					// Deferred, so the editor's refusal ends the export with an error instead of throwing.
					Observable.Defer(() => EditorViewModel.StartPdfExport(AreLinesVisible))
				).Publish();

			exportedPdfStream
				.Where(pdfProgress => pdfProgress.PagesTotal > 0)
				.Catch(Observable.Empty<PdfExportProgress>())
				.StartWith(new PdfExportProgress(isInitializing: true))
				.Subscribe(
					HandleProgressUpdate,
					() => subscription.Dispose(),
					cancellationToken
				);

			Observable
				.Interval(TimeSpan.FromMilliseconds(FAKE_PROGRESS_INTERVAL_MILLISECONDS))
				.TakeUntil(exportedPdfStream.Where(p => p.IsInitializing == false))
				.Take(MAXIMUM_LOAD_TIME_MILLISECONDS / FAKE_PROGRESS_INTERVAL_MILLISECONDS)
				.Subscribe(x => { FakeEditorLoadingProgress = (x * (double)FAKE_PROGRESS_INTERVAL_MILLISECONDS) / MAXIMUM_LOAD_TIME_MILLISECONDS;  }, cancellationToken);

			// Only the last emitted progress carries the finished PDF bytes. It is kept for the
			// caller, which subscribes only after Connect, when the export may already be over.
			var pdfResultStream = exportedPdfStream
				.TakeLast(1)
				.Select(result => result.PdfResult)
				.PublishLast();
			// Connected before the source so that TakeLast is already listening when the first
			// progress is emitted.
			pdfResultStream.Connect();

			IDisposable connection = exportedPdfStream.Connect();
			// Cancellation disposes the connection, which unsubscribes from the editor's export.
			subscription.Disposable = cancellationToken.Register(connection.Dispose);
			return pdfResultStream;
		}

		private void HandleProgressUpdate(PdfExportProgress newProgress)
		{
			Progress = newProgress;
		}

		public void ShowInExplorer()
		{
			structuredLogging.CreateLogEntry(ActionLogFieldValues.ShowInExplorer, ObjectLogFieldValues.PdfExport, TriggerLogFieldValues.UserClick)
				.WithFeature(FeatureLogFieldValues.Pitch)
				.WithLorvinoIds(lorvinoDescriptor)
				.Log();
			// The window closes only if the saved file could be selected in Explorer.
			if (uriNavigator.TrySelectInExplorer(selectedSavePath))
			{
				TryClose();
			}
		}

		public virtual async Task ConfirmCloseAsync()
		{
			// A message box that is already visible means a prompt is open, so repeated close
			// attempts do not stack prompts.
			if (DialogStackViewModel.IsDialogVisible<MessageBoxViewModel>())
				return;

			var result = await dialogDisplayer
				.ShowMessageStripeAsync(i18n.ConfirmCancelPdfExport, i18n.ConfirmCancelPdfExportTitle)
				.WithParent(WindowId.CreatePdfExportWindowId(lorvinoDescriptor.Lid))
				.WithButton(new DefaultMessageBoxButton(i18n.Yes) { DockLeft = true })
				.WithButton(new CancelMessageBoxButton(i18n.No) { DockLeft = true });

			// The choice is identified by comparing the button text with the translated Yes.
			bool cancelConfirmed = result.SelectedButtonText == i18n.Yes;

			structuredLogging.CreateLogEntry(ActionLogFieldValues.Cancel, ObjectLogFieldValues.PdfExport, TriggerLogFieldValues.UserClick)
				.WithFeature(FeatureLogFieldValues.Pitch)
				.WithLorvinoIds(lorvinoDescriptor)
				.AddField("cancel_confirmed", cancelConfirmed.ToYesOrNoLogFieldValues()).Log();

			if (cancelConfirmed)
			{
				// Clearing IsExporting first lets the CanClose that TryClose triggers allow the
				// close this time.
				IsExporting = false;
				IsExportFinished = false;
				TryClose();
			}
		}

		public override void CanClose(Action<bool> callback)
		{
			structuredLogging.CreateLogEntry(ActionLogFieldValues.Close, ObjectLogFieldValues.PdfExport, TriggerLogFieldValues.UserClick)
				.WithFeature(FeatureLogFieldValues.Pitch)
				.WithLorvinoIds(lorvinoDescriptor).Log();
			// While an export runs, the close is refused at once and the confirmation runs without
			// being awaited; a Yes there calls TryClose again.
			if (IsExporting)
			{
				ConfirmCloseAsync().Forget();
				callback(false);
				return;
			}

			callback(true);
		}

		protected override void OnDeactivate(bool close)
		{
			if (close)
			{
				// Only a real close, not a mere deactivation, cancels the export.
				HandleEditorClosing();
			}

			base.OnDeactivate(close);
		}

		private void HandleEditorClosing()
		{
			// Cancelling the source also cancels the linked token of any running export, which
			// disconnects the stream and runs the Finally in Export.
			exportCancellationTokenSource.Cancel();
			i18n.Dispose();
		}
	}
}

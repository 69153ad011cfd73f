/*
 * Shows the application's modal dialogs and returns what the user chose. Each public method builds
 * a dialog view model, usually through the injected factory, sometimes writes a structured log
 * entry first, and passes the view model to the base class's DisplayDialog or DisplayDialogAsync.
 * Most view models sit in a using block, so they are disposed only after the dialog has closed and
 * produced its result. Paired editor and main-window methods differ mainly in a boolean context
 * flag given to the view model and in the trigger and source values they log. The update dialog is
 * the exception: it is not awaited, and its view model is handed back so the caller can keep
 * driving it.
 */
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Dialog;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Models.Update;
using Lorvino.Pitch.ViewModels.Dialogs;
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Models.Logging;
using Lorvino.Pitch.ViewModels;
using Lorvino.Pitch.ViewModels.AccountManagement;
using JalleRio.Windows.Common.Logging.Models.LogFields.ObjectNames;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Desktop.Utils.App;
using Lorvino.Pitch.Models.TemplateUpdate;
using JalleRio.Windows.Common.Domain.DataModels;
using Lorvino.Pitch.Models.Coeditor;

namespace Lorvino.Pitch.Utils
{
	public class PitchDialogDisplayer : DialogDisplayer, IPitchDialogDisplayer
	{
		/// <summary>
		/// The base constructor also receives translationManager, localizationManager and the
		/// factory; copies are kept here because several view models below are built directly with
		/// these managers rather than through the factory.
		/// </summary>
		private readonly ITranslationManager translationManager;
		private readonly ILocalizationManager localizationManager;
		private readonly IPitchViewModelFactory pitchViewModelFactory;
		private readonly IShareLoggingHelper shareLoggingHelper;
		/// <summary>
		/// Only this class uses the logging and preferences dependencies; they are not passed to
		/// the base constructor.
		/// </summary>
		private readonly IStructuredLogging structuredLogging;
		private readonly IPreferencesDataStorage preferencesDataStorage;

		public PitchDialogDisplayer(
			ITranslationManager translationManager,
			ILocalizationManager localizationManager,
			IPitchViewModelFactory pitchViewModelFactory,
			IShareLoggingHelper shareLoggingHelper,
			IStructuredLogging structuredLogging,
			IFluentMessageBoxFactory fluentMessageBoxFactory,
			IPreferencesDataStorage preferencesDataStorage,
			IDialogStackViewModel dialogStackViewModel)
			: base(translationManager, localizationManager, pitchViewModelFactory,
				fluentMessageBoxFactory, dialogStackViewModel)
		{
			this.translationManager = translationManager;
			this.localizationManager = localizationManager;
			this.pitchViewModelFactory = pitchViewModelFactory;
			this.shareLoggingHelper = shareLoggingHelper;
			this.structuredLogging = structuredLogging;
			this.preferencesDataStorage = preferencesDataStorage;
		}

		/// <summary>
		/// Returns while the dialog is still open, so the caller owns the returned view model and
		/// moves it through states by setting State; nothing here disposes it.
		/// </summary>
		public IPitchUpdateProgressDialogViewModel ShowUpdateDialog(UpdateProgressDialogState initialState,
			Version updaterVersion = null)
		{
			var viewModel = pitchViewModelFactory.CreateUpdateProgressDialogViewModel();
			// A null updaterVersion leaves FutureVersion null through the null-conditional call.
			viewModel.FutureVersion = updaterVersion?.ToString();
			viewModel.State = initialState;
			// The display task is discarded rather than awaited, which is what lets this method
			// return the live view model right away.
			DisplayDialogAsync(viewModel).Forget();

			return viewModel;
		}

		public async Task<PitchTemplateDialogResult> ShowTemplateSyncInProgressDialogInEditorAsync(LorvinoDescriptor lorvinoDescriptor)
		{
			// The view event is logged with an Automatic trigger before the dialog opens, so it is
			// recorded even if showing the dialog fails.
			structuredLogging.Log(ActionLogFieldValues.View, ObjectLogFieldValues.TemplateSyncProgressDialog,
				TriggerLogFieldValues.Automatic);
			using (var viewModel = pitchViewModelFactory.CreateTemplateSyncProgressDialogViewModel(lorvinoDescriptor))
			{
				// The await sits inside the using block, so the view model is disposed only once
				// the dialog has returned its result.
				return await DisplayDialogAsync(viewModel);
			}
		}

		public override async Task<ExportPresentationDialogResult> ShowExportPresentationDialogAsync(LorvinoDescriptor lorvinoDescriptor)
		{
			using (var viewModel = pitchViewModelFactory.CreatePitchExportPresentationDialogViewModel(lorvinoDescriptor))
			{
				return await DisplayDialogAsync(viewModel);
			}
		}

		public override ShareDialogResult ShowShareDialogInEditor(LorvinoDescriptor lorvinoDescriptor,
			ShareSection section)
		{
			// This path counts as an editor open: Code trigger and Editor source. The main-window
			// variant below logs Button and MyContent instead.
			structuredLogging.Create(ActionLogFieldValues.Open, ObjectLogFieldValues.SharingLorvino, TriggerLogFieldValues.Code)
				.WithLorvinoIds(lorvinoDescriptor)
				.WithDetailedLorvinoInfo(lorvinoDescriptor)
				.AddField("share_dialog_open_source", ShareDialogOpenSource.Editor)
				.Log();

			using (var viewModel = pitchViewModelFactory.CreatePitchShareDialogViewModel())
			{
				// true marks the editor context; ShowShareDialogInMainWindowAsync passes false.
				// The view model must be initialized before it is displayed.
				viewModel.InitializeShareDialog(lorvinoDescriptor, true);
				// This overload returns the result synchronously from DisplayDialog, unlike the
				// async variant below.
				return DisplayDialog(viewModel);
			}
		}

		/// <summary>
		/// The only difference from the synchronous overload is that this one awaits the dialog.
		/// </summary>
		public override async Task<ShareDialogResult> ShowShareDialogInEditorAsync(
			LorvinoDescriptor lorvinoDescriptor,
			ShareSection section)
		{
			structuredLogging.Create(ActionLogFieldValues.Open, ObjectLogFieldValues.SharingLorvino, TriggerLogFieldValues.Code)
				.WithLorvinoIds(lorvinoDescriptor)
				.WithDetailedLorvinoInfo(lorvinoDescriptor)
				.AddField("share_dialog_open_source", ShareDialogOpenSource.Editor)
				.Log();

			using (var viewModel = pitchViewModelFactory.CreatePitchShareDialogViewModel())
			{
				viewModel.InitializeShareDialog(lorvinoDescriptor, true);
				return await DisplayDialogAsync(viewModel);
			}
		}

		public override async Task<ShareDialogResult> ShowShareDialogInMainWindowAsync(
			LorvinoDescriptor lorvinoDescriptor,
			ShareSection section)
		{
			structuredLogging.Create(ActionLogFieldValues.Open, ObjectLogFieldValues.SharingLorvino, TriggerLogFieldValues.Button)
				.WithLorvinoIds(lorvinoDescriptor)
				.WithDetailedLorvinoInfo(lorvinoDescriptor)
				.AddField("share_dialog_open_source", ShareDialogOpenSource.MyContent)
				.Log();

			using (var viewModel = pitchViewModelFactory.CreatePitchShareDialogViewModel())
			{
				// false selects the main-window context, matching the MyContent source logged
				// above.
				viewModel.InitializeShareDialog(lorvinoDescriptor, false);
				return await DisplayDialogAsync(viewModel);
			}
		}

		public async Task<ShareViaLinkDialogResult> ShowShareViaLinkDialogInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor)
		{
			// The main window logs a Button trigger, while both editor variants log Code.
			LogShareViewLinkClicked(lorvinoDescriptor, TriggerLogFieldValues.Button);

			using (IPitchLinkSetupDialogViewModel viewModel = pitchViewModelFactory.CreateLinkSetupDialogViewModel())
			{
				// Initialization is started but not awaited, so the dialog can appear before the
				// view model has finished loading its link data.
				viewModel.InitializeAsync(lorvinoDescriptor, false).Forget();
				return await DisplayDialogAsync(viewModel);
			}
		}

		public ShareViaLinkDialogResult ShowShareViaLinkInEditor(LorvinoDescriptor lorvinoDescriptor)
		{
			LogShareViewLinkClicked(lorvinoDescriptor, TriggerLogFieldValues.Code);

			using (var viewModel = pitchViewModelFactory.CreateLinkSetupDialogViewModel())
			{
				viewModel.InitializeAsync(lorvinoDescriptor, true).Forget();
				return DisplayDialog(viewModel);
			}
		}

		public async Task<ShareViaLinkDialogResult> ShowShareViaLinkInEditorAsync(LorvinoDescriptor lorvinoDescriptor)
		{
			LogShareViewLinkClicked(lorvinoDescriptor, TriggerLogFieldValues.Code);

			using (var viewModel = pitchViewModelFactory.CreateLinkSetupDialogViewModel())
			{
				viewModel.InitializeAsync(lorvinoDescriptor, true).Forget();
				return await DisplayDialogAsync(viewModel);
			}
		}

		public async Task<PitchConflictResolutionDialogResult> ShowLorvinoSynchronizationConflictAsync(LorvinoDescriptor lorvinoDescriptor, bool showInLorvinoDialog, string lorvinoXmlToSave, PitchLorvinoCoeditSessionState coeditSessionStateToSave)
		{
			// The XML and co-edit session state are passed through untouched; the conflict view
			// model decides what to do with them.
			using (var viewModel = pitchViewModelFactory.CreateConflictResolutionViewModel(lorvinoDescriptor, showInLorvinoDialog, lorvinoXmlToSave, coeditSessionStateToSave))
			{
				return await DisplayDialogAsync(viewModel);
			}
		}

		public PitchSaveLorvinoFailedBeforeReloadResult ShowSaveLorvinoFailedBeforeReload(IEditorViewModel editorViewModel)
		{
			// Built directly rather than through the factory, using the stored managers and the
			// caller's editor view model.
			using (var viewModel = new PitchSaveLorvinoFailedBeforeReloadDialogViewModel(translationManager,
				localizationManager, editorViewModel))
			{
				return DisplayDialog(viewModel);
			}
		}

		public async Task<LorvinoSyncFailureDialogResult> ShowSyncLorvinoFailedAsync(IEditorViewModel editorViewModel)
		{
			using (var viewModel = new PitchSyncLorvinoFailedViewModel(translationManager,
				localizationManager, editorViewModel))
			{
				return await DisplayDialogAsync(viewModel);
			}
		}

		/// <summary>
		/// Virtual, like the license-expired and link-details methods, so a subclass can replace
		/// how these dialogs are built or shown.
		/// </summary>
		public virtual async Task<DialogResult> ShowTrialExpiredDialogAsync(UserAccount userAccount, bool fromLogin)
		{
			using (IPitchTrialExpiredDialogViewModel viewModel = pitchViewModelFactory.CreateTrialExpiredDialogViewModel(userAccount, fromLogin))
			{
				return await DisplayDialogAsync(viewModel);
			}
		}

		public virtual async Task<DialogResult> ShowLicenseExpiredDialogAsync(UserAccount userAccount, bool fromLogin)
		{
			using (IPitchLicenseExpiredDialogViewModel viewModel = pitchViewModelFactory.CreateLicenseExpiredDialogViewModel(userAccount, fromLogin))
			{
				return await DisplayDialogAsync(viewModel);
			}
		}

		public virtual PitchLinkDetailsDialogResult ShowLinkDetailsDialogInEditor(LorvinoDescriptor lorvinoDescriptor,
			PitchRevocableLink link)
		{
			// The first factory argument is true for the editor variant and false in
			// ShowLinkDetailsDialogAsync below.
			using (IPitchLinkDetailsDialogViewModel viewModel =
				pitchViewModelFactory.CreateLinkDetailsDialogViewModel(true, lorvinoDescriptor, link))
			{
				return DisplayDialog(viewModel);
			}
		}

		public virtual async Task<PitchLinkDetailsDialogResult> ShowLinkDetailsDialogAsync(LorvinoDescriptor lorvinoDescriptor,
			PitchRevocableLink link)
		{
			using (IPitchLinkDetailsDialogViewModel viewModel =
				pitchViewModelFactory.CreateLinkDetailsDialogViewModel(false, lorvinoDescriptor, link))
			{
				return await DisplayDialogAsync(viewModel);
			}
		}

		/// <summary>
		/// Shared by the three share-via-link methods so they write the same link log entry and
		/// differ only in the trigger.
		/// </summary>
		private void LogShareViewLinkClicked(LorvinoDescriptor lorvinoDescriptor, TriggerLogFieldValues trigger)
		{
			structuredLogging.CreateLinkLog(lorvinoDescriptor, ActionLogFieldValues.View, ObjectLogFieldValues.ViewLink, trigger).Log();
		}

		public async Task<PitchPrivacyDialogResult> ShowPitchPrivacyInMainWindowAsync(LorvinoDescriptor lorvinoDescriptor)
		{
			using (var viewModel = pitchViewModelFactory.CreatePitchPrivacyDialogViewModel(lorvinoDescriptor, false))
			{
				return await DisplayDialogAsync(viewModel);
			}
		}

		public PitchPrivacyDialogResult ShowPitchPrivacyInEditor(LorvinoDescriptor lorvinoDescriptor)
		{
			// true means the editor context; ShowPitchPrivacyInMainWindowAsync passes false.
			using (var viewModel = pitchViewModelFactory.CreatePitchPrivacyDialogViewModel(lorvinoDescriptor, true))
			{
				return DisplayDialog(viewModel);
			}
		}

		public override async Task<LicenseExpirationDialogResult> ShowLicenseExpirationDialogAsync(UserAccount userAccount, bool hasOnlyOtherLicense)
		{
			// Only the account's email reaches the view model, and userAccount is dereferenced
			// without a null check, so it must not be null.
			using (var viewModel = new PitchLicenseExpirationDialogViewModel(translationManager,
				localizationManager, userAccount.Email, hasOnlyOtherLicense))
			{
				return await DisplayDialogAsync(viewModel);
			}
		}

		public PitchUpsellDialogResult ShowUpsellDialogInEditor(UpsellDialogType upsellDialogType,
			LorvinoDescriptor lorvinoDescriptor,
			UpsellDialogSource dialogSource)
		{
			// The license type id is null when the account has no effective license information or
			// that information has no id. UserAccount itself is dereferenced directly.
			structuredLogging.CreateLogEntry(ActionLogFieldValues.View, ObjectLogFieldValues.PitchUpsellDialog, TriggerLogFieldValues.None)
				.WithFeature(upsellDialogType.ToFeatureLogFieldValue())
				.AddField("source", dialogSource.ToSourceLogFieldValues())
				.AddField("license_type_oid", preferencesDataStorage.UserAccount.EffectiveLicenseInformation?
					.ObfuscatedLicenseTypeId?.Value)
				.Log();
			// The log entry records the caller's dialogSource, but the view model is always given
			// UpsellDialogSource.Editor. For example, a call with a different source logs that
			// source while the dialog still receives Editor.
			using (var viewModel = pitchViewModelFactory.CreateUpsellDialogViewModel(lorvinoDescriptor, upsellDialogType, UpsellDialogSource.Editor))
			{
				return DisplayDialog(viewModel);
			}
		}

		public async Task<PitchUpsellDialogResult> ShowUpsellDialogInMainWindowAsync(UpsellDialogType upsellDialogType, UpsellDialogSource dialogSource)
		{
			structuredLogging.CreateLogEntry(ActionLogFieldValues.View, ObjectLogFieldValues.PitchUpsellDialog, TriggerLogFieldValues.None)
				.WithFeature(upsellDialogType.ToFeatureLogFieldValue())
				.AddField("source", dialogSource.ToSourceLogFieldValues())
				.AddField("license_type_oid", preferencesDataStorage.UserAccount.EffectiveLicenseInformation?
					.ObfuscatedLicenseTypeId?.Value)
				.Log();
			// No descriptor is passed because the main-window variant has no open document, and
			// the caller's dialogSource reaches both the log entry and the view model.
			using (var viewModel = pitchViewModelFactory.CreateUpsellDialogViewModel(null, upsellDialogType, dialogSource))
			{
				return await DisplayDialogAsync(viewModel);
			}
		}
	}
}

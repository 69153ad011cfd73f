/*
 * Drives the PDF export window's view model through three runs against a real editor view model,
 * playing the editor's replies through the PDF provider. The runs are progress then completion, a
 * completion answered at once when the engine was ready first, and a refusal under an expired
 * licence. One Fakes instance stands in for the factory, view manager, account and menu services.
 * Changing its account therefore changes every later run, and the factory hands out whichever
 * editor Open stored last.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils.Platform;
using JalleRio.Windows.Core.Utils.Threading;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Cef.ServiceProviders;
using Lorvino.Pitch.Utils.UI;
using Lorvino.Pitch.ViewModels;
using Lorvino.Tests.Core;
using Xunit;

namespace Lorvino.Tests.Export
{
    /// <summary>
    /// The PDF export window's view model with the editor it opens; the editor's calls come through
    /// the PDF provider.
    /// </summary>
    public class PdfExportTests
    {
        [Fact]
        public async Task ThePdfTheEditorReportsIsWrittenToTheChosenFileOnlyForAPaidLicence()
        {
            using (var folder = new ExportTestFolder())
            {
                // The save prompt fake ignores its arguments and returns this path, so the written
                // PDF can be read back here.
                var fakes = new Fakes { SavePath = Path.Combine(folder.LorvinoStorageRoot, "Plan.pdf") };
                // An enabled licence that is not expired is the state the first two runs export
                // under.
                fakes.UserAccount = new UserAccount { EffectiveLicenseInformation = new LicenseInformation { IsEnabled = true } };
                var (editor, export) = Open(fakes, folder);
                // The export view model got its editor from the fake factory, which returns the
                // editor Open just built.
                Assert.Same(editor, export.EditorViewModel);

                // The test only checks that these bytes come back unchanged after the base64 round
                // trip through the provider.
                var pdf = new byte[] { 37, 80, 68, 70 };
                var provider = new PdfProvider { EditorViewModel = editor };
                // Export starts here before the editor reports its engine initialized, which is
                // the opposite order to the second run.
                export.Export();
                await provider.PdfExportInitialized();
                await provider.PdfExportProgress(1, 2);
                Assert.True(export.IsExporting);
                Assert.Equal(57, export.ProgressValue);
                await provider.PdfExportCompleted(new PdfExportResult { pdfData = Convert.ToBase64String(pdf) });

                // Finishing may lag the completion call, so the test polls up to 100 times at 20
                // ms each, about two seconds, before checking.
                for (var i = 0; i < 100 && !export.IsExportFinished; i++)
                {
                    await Task.Delay(20);
                }

                // A failure here means the two-second wait ran out before the export finished.
                Assert.True(export.IsExportFinished);
                Assert.Equal(pdf, File.ReadAllBytes(fakes.SavePath));

                // Exported with the engine already ready: the editor may answer its start at once.
                File.Delete(fakes.SavePath);
                (editor, export) = Open(fakes, folder);
                // The provider must be bound to the new editor; the previous provider still points
                // at the first editor.
                provider = new PdfProvider { EditorViewModel = editor };
                await provider.PdfExportInitialized();
                // The editor view model is observed for the calls it sends, and this subscription
                // replies with the PDF the moment the start-export call goes out, as an engine
                // that answers at once would.
                editor.Where(call => call.Code == NativeToJsApi.StartPdfExport().Code)
                    .Subscribe(_ => provider.PdfExportCompleted(new PdfExportResult { pdfData = Convert.ToBase64String(pdf) }));
                export.Export();
                for (var i = 0; i < 100 && !export.IsExportFinished; i++)
                {
                    await Task.Delay(20);
                }

                // There is no finish check here: ReadAllBytes throws if the second run wrote
                // nothing, because the first run's file was deleted.
                Assert.Equal(pdf, File.ReadAllBytes(fakes.SavePath));

                // The backend stand-in's licence is expired: the editor keeps its mode and refuses, and the window shows the error.
                fakes.UserAccount.EffectiveLicenseInformation.IsExpired = true;
                (editor, export) = Open(fakes, folder);
                export.Export();
                await new PdfProvider { EditorViewModel = editor }.PdfExportInitialized();
                // The error shows without any completion call, and IsExporting falls back to
                // false.
                Assert.Equal(PdfExportErrorType.ExportFailed, export.ErrorMessage);
                Assert.False(export.IsExporting);
            }
        }

        /// <summary>
        /// Builds an editor view model and a PDF export view model over the shared fakes, leaving
        /// unused collaborators null, and initializes the export for a presentation titled Plan.
        /// </summary>
        private static (PitchEditorViewModel, PitchPdfExportViewModel) Open(Fakes fakes, ExportTestFolder folder)
        {
            var logging = folder.Logging;
            var editor = new PitchEditorViewModel(fakes, new PitchEditorClosingHandler(logging, null, null, null, fakes, fakes), null, fakes,
                fakes, fakes, new EmbeddedResourceManager(), null, fakes, fakes, null, fakes, null, new DialogStackViewModel(), null, logging,
                null, fakes, fakes);
            // This must be set before the export view model is built and initialized, because the
            // fake factory's Create returns this property.
            fakes.Editor = editor;
            var export = new PitchPdfExportViewModel(logging, fakes, new FileManager(), null, fakes, new DialogStackViewModel(),
                new CancellationCoordinator(), fakes.I18n, fakes, null, fakes);
            export.Initialize(new LorvinoDescriptor(Lid.Create("l1")) { Title = "Plan" });
            return (editor, export);
        }

        /// <summary>
        /// Members the tests use return fixed values or do nothing; the others throw
        /// NotSupportedException, so an unexpected call surfaces as that exception.
        /// </summary>
        private class Fakes : ViewModelFakes, IConnectionHealthChecker, IPitchDropDownMenuParser, IPitchDropDownMenuProvider, IPitchViewManager,
            IPitchViewModelFactory
        {
            public string SavePath { get; set; }
            public IEditorViewModel Editor { get; set; }

            public bool IsOnline => true;
            public IObservable<bool> StatusChanged => Observable.Never<bool>();

            public DropDownMenu[] ParseInitialMenus(string jsonData) => null;
            public PitchOpenedLorvinoWindowsDropDownMenu CreateOpenLorvinoWindowsMenu(CultureInfo cultureInfo = null, bool isInsideTheEditor = false) => null;
            public PitchDropDownHelpMenu CreateHelpMenu(CultureInfo cultureInfo = null) => null;

            public string PromptUserFileSaveSelection(WindowId parentWindowId, string fileExtensionFilter, string defaultFileName) => SavePath;
            public void OpenPdfExportWindow(LorvinoDescriptor lorvinoDescriptor) { }
            public void ActivateWindowOnTaskbar(IViewAware viewModel) { }
            /// <summary>
            /// Casts whatever editor is stored, whatever type is asked for.
            /// </summary>
            public TViewModel Create<TViewModel>() => (TViewModel)Editor;

            public void OpenPresenterView(IPresenterViewModel presenterViewModel) => throw new NotSupportedException();
            public void SwitchPresenterViewScreens(IPitchEditorViewModel editorViewModel) => throw new NotSupportedException();
            public void ActivateEditorWithTemplateChooser() => throw new NotSupportedException();
            public Color ShowColorPickerDialog(WindowId parentWindowId, Color initialColor) => throw new NotSupportedException();
            public void RestoreLorvinoEditorWindow(WindowId windowId) => throw new NotSupportedException();
            public void CloseAllNonMainWindows() => throw new NotSupportedException();
            public IEditorViewModel GetOpenedEditor(Lid lid) => throw new NotSupportedException();
            public IEditorViewModel OpenLorvinoEditor(LorvinoDescriptor lorvinoDescriptor, LorvinoOpeningMode openingMode) => throw new NotSupportedException();
            public IPitchUpdateProgressDialogViewModel CreateUpdateProgressDialogViewModel() => throw new NotSupportedException();
            public IPitchTemplateDialogViewModel CreateTemplateSyncProgressDialogViewModel(LorvinoDescriptor d) => throw new NotSupportedException();
            public IPitchShareDialogViewModel CreatePitchShareDialogViewModel() => throw new NotSupportedException();
            public IPitchLinkSetupDialogViewModel CreateLinkSetupDialogViewModel() => throw new NotSupportedException();
            public IPitchPrivacyDialogViewModel CreatePitchPrivacyDialogViewModel(LorvinoDescriptor d, bool inEditor) => throw new NotSupportedException();
            public IPitchConflictResolutionViewModel CreateConflictResolutionViewModel(LorvinoDescriptor d, bool inDialog, string xml,
                PitchLorvinoCoeditSessionState state) => throw new NotSupportedException();
            public IPitchTrialExpiredDialogViewModel CreateTrialExpiredDialogViewModel(UserAccount a, bool fromLogin) => throw new NotSupportedException();
            public IPitchLicenseExpiredDialogViewModel CreateLicenseExpiredDialogViewModel(UserAccount a, bool fromLogin) => throw new NotSupportedException();
            public IPitchExportPresentationDialogViewModel CreatePitchExportPresentationDialogViewModel(LorvinoDescriptor d) => throw new NotSupportedException();
            public IPitchLinkDetailsDialogViewModel CreateLinkDetailsDialogViewModel(bool inEditor, LorvinoDescriptor d, PitchRevocableLink link) =>
                throw new NotSupportedException();
            public IPitchPdfExportViewModel CreatePdfExportViewModel(LorvinoDescriptor d) => throw new NotSupportedException();
            public IPitchUpsellDialogViewModel CreateUpsellDialogViewModel(LorvinoDescriptor d, UpsellDialogType type, UpsellDialogSource source) =>
                throw new NotSupportedException();
        }
    }
}

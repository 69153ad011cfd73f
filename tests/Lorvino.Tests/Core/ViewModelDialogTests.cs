using System.Globalization;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class ViewModelDialogTests
    {
        private enum Choice
        {
            Ok,
            Cancel
        }

        [Fact]
        public async Task DialogEndsOnceWithTheResultOfItsFirstAction()
        {
            var fakes = new ViewModelFakes();
            var dialog = new ChoiceDialog(fakes);
            Assert.Equal(1, dialog.InitializeCount);
            fakes.CultureChanges.OnNext(CultureInfo.InvariantCulture);
            Assert.Equal(2, dialog.InitializeCount);

            var result = dialog.WaitForResultAsync();
            Assert.False(result.IsCompleted);
            dialog.DialogResult = Choice.Ok;
            dialog.DialogResult = Choice.Cancel;
            Assert.True(dialog.IsClosed);
            Assert.Equal("Ok", await result);
            Assert.Equal("Ok", dialog.Result);

            // Closing without a choice gives the Cancel action; from the keyboard it says so.
            var closed = new ChoiceDialog(fakes);
            closed.CloseUsingTheKeyboard();
            Assert.Equal("Cancel keyboard", await closed.WaitForResultAsync());

            // The window may close only once the dialog has ended; a dialog may refuse to end.
            var closable = new ChoiceDialog(fakes);
            Assert.True(await closable.CanCloseAsync());
            Assert.Equal("Cancel", closable.Result);
            var refusing = new ChoiceDialog(fakes) { Refuses = true };
            Assert.False(await refusing.CanCloseAsync());
            Assert.False(refusing.IsClosed);

            // Disposed dialogs no longer follow the culture.
            dialog.Dispose();
            fakes.CultureChanges.OnNext(CultureInfo.InvariantCulture);
            Assert.Equal(2, dialog.InitializeCount);
        }

        [Fact]
        public async Task CommonDialogButtonsAndMessageBoxAnswers()
        {
            var fakes = new ViewModelFakes();

            // The default button of the licence dialog goes to the other application, but only
            // when the user is licensed for it; Enter accepts only with a default button.
            var licensed = new LicenseDialog(fakes, true);
            licensed.DefaultButtonClick();
            Assert.Equal(LicenseDialogUserAction.GotoLorvino, (await licensed.WaitForResultAsync()).SelectedAction);
            var unlicensed = new LicenseDialog(fakes, false);
            unlicensed.Accept();
            Assert.False(unlicensed.IsClosed);
            unlicensed.FallbackButtonClick();
            Assert.Equal(LicenseDialogUserAction.Close, unlicensed.Result.SelectedAction);
            Assert.Equal("LicenseExpirationTitle", unlicensed.DialogTitle);

            var messageBox = new MessageBoxViewModel(fakes, fakes.I18n.ConfirmRevokeLink, fakes.I18n.DeleteLinkDialogTitle);
            messageBox.Buttons.Add(new DefaultMessageBoxButton(fakes.I18n.Yes));
            messageBox.Buttons.Add(new CancelMessageBoxButton(fakes.I18n.No));
            messageBox.Accept();
            var answer = await messageBox.WaitForResultAsync();
            Assert.Equal("Yes", answer.SelectedButtonText);
            Assert.True(answer.IsDefaultSelected && answer.IsDialogClosedUsingTheKeyboard && !answer.IsCancelSelected);

            var dismissed = new MessageBoxViewModel(fakes, fakes.I18n.ConfirmRevokeLink, null);
            dismissed.Buttons.Add(new CancelMessageBoxButton(fakes.I18n.No));
            dismissed.Close();
            Assert.True(dismissed.Result.IsCancelSelected);
            Assert.Equal("No", dismissed.Result.SelectedButtonText);
        }

        private class ChoiceDialog : DialogViewModelBase<string, Choice>
        {
            public ChoiceDialog(ILocalizationManager localizationManager)
                : base(localizationManager)
            {
                InitializeUI();
            }

            public int InitializeCount { get; private set; }
            public bool Refuses { get; set; }
            public override WindowId ParentWindowId => WindowId.MainWindow;

            public override string CreateNewResult(Choice userAction) =>
                userAction + (IsDialogClosedUsingTheKeyboard ? " keyboard" : "");

            public override void Close()
            {
                if (!Refuses)
                {
                    base.Close();
                }
            }

            protected override void InitializeUI() => InitializeCount++;
        }

        private class LicenseDialog : LicenseExpirationDialogViewModel
        {
            public LicenseDialog(ViewModelFakes fakes, bool hasOnlyOtherLicense)
                : base(fakes, fakes, hasOnlyOtherLicense)
            {
                InitializeUI();
            }

            protected override string OtherApplicationName => "Other";
        }
    }
}

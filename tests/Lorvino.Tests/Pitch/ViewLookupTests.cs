using System.Linq;
using Caliburn.Micro;
using Lorvino.Pitch.ViewModels.Dialogs;
using Xunit;

namespace Lorvino.Tests.Pitch
{
    /// <summary>
    /// The view locator's naming rules; the views themselves are WPF types, which do not load here.
    /// </summary>
    public class ViewLookupTests
    {
        [Fact]
        public void EveryMatchingRuleGivesACandidateTheLastAddedFirst()
        {
            // The bootstrapper's last mapping (PitchAppBootstrapper.RenameViewModelMapping) must not hide the default one.
            ViewLocator.AddNamespaceMapping("*.ViewModels.*", "Lorvino.Pitch.Views", "View");
            var names = ViewLocator.NameTransformer.Transform(typeof(PitchLicenseExpiredDialogViewModel).FullName);

            Assert.Equal(new[] { "Lorvino.Pitch.Views.PitchLicenseExpiredDialogView", "Lorvino.Pitch.Views.Dialogs.PitchLicenseExpiredDialogView" }, names.Take(2));
        }
    }
}

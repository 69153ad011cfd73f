using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Opens web pages and folders outside the program. Each method returns false when the
    /// target could not be opened.
    /// </summary>
    public interface IUriNavigator
    {
        bool TryNavigateToContactSales();

        bool TryNavigateToPitchContactSupport(bool intl = false);

        bool TryNavigateToPitchForWindowsHelp(bool intl = false);

        bool TryNavigateToWorkshopAndTraining(bool intl = false);

        bool TryNavigateToPitchDashboard();

        bool TryNavigateToRenewPage(bool isEduLicense, bool isSingleUserLicense);

        bool TryNavigateToPitchLearnCenter(UriMediumEnum medium);

        bool TryNavigateToSettings();

        bool TryNavigateToUpgradeToPremimum();

        bool TryNavigateToAnalyticsDetails(string linkId);

        bool TryNavigateToLink(string linkId);

        bool TryNavigateToAnalytics();

        bool TryNavigateToCoreApp();

        /// <summary>
        /// Opens the file's folder with the file selected.
        /// </summary>
        bool TrySelectInExplorer(string path);
    }
}

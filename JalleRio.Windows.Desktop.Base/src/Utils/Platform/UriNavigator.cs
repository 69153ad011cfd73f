/*
 * Builds web addresses from a few base constants and opens them through the shell, so the handler
 * registered for the address picks the browser. Each navigation method returns whether the process
 * start succeeded instead of throwing on the usual start errors. The optional intl flag appends
 * the current interface language as a two-letter query value. The core-app method prefers the
 * other-product launcher, and explorer selection opens a window with the given file or folder
 * selected.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.Platform
{
    /// <summary>
    /// Opens the product's web pages in the default browser; every address the program opens
    /// outside itself is here. The "intl" pages carry the user interface language.
    /// </summary>
    public class UriNavigator : IUriNavigator
    {
        /// <summary>
        /// Base addresses that page paths are appended to, which is why each ends with a slash.
        /// </summary>
        public const string WebSite = "https://lorvino.example/";
        public const string PresentationViewAddress = "https://presentations.example/view/";
        public const string WorkshopAndTrainingAddress = "https://training.example/business/workshop/";

        /// <summary>
        /// The address the other-product launcher answers by starting the core app.
        /// </summary>
        public const string CoreAppDashboardAddress = "https://lorvino.com/dashboard/";

        private readonly IOtherProductLauncher otherProductLauncher;
        private readonly ILocalizationManager localizationManager;

        public UriNavigator(IOtherProductLauncher otherProductLauncher, ILocalizationManager localizationManager)
        {
            this.otherProductLauncher = otherProductLauncher;
            this.localizationManager = localizationManager;
        }

        public bool TryNavigateToContactSales() => Open(WebSite + "contact-sales/");

        public bool TryNavigateToPitchContactSupport(bool intl = false) => Open(International(WebSite + "support/pitch/contact/", intl));

        public bool TryNavigateToPitchForWindowsHelp(bool intl = false) => Open(International(WebSite + "support/pitch/windows/", intl));

        public bool TryNavigateToWorkshopAndTraining(bool intl = false) => Open(International(WorkshopAndTrainingAddress, intl));

        public bool TryNavigateToPitchDashboard() => Open(WebSite + "pitch/dashboard/");

        /// <summary>
        /// The query comes from the two flags; for example, an education single-user license gives
        /// plan=edu&amp;seats=single.
        /// </summary>
        public bool TryNavigateToRenewPage(bool isEduLicense, bool isSingleUserLicense) =>
            Open($"{WebSite}renew/?plan={(isEduLicense ? "edu" : "business")}&seats={(isSingleUserLicense ? "single" : "team")}");

        /// <summary>
        /// The medium's enum name, lowercased, becomes the utm_medium value.
        /// </summary>
        public bool TryNavigateToPitchLearnCenter(UriMediumEnum medium) =>
            Open($"{WebSite}learn/pitch/?utm_medium={medium.ToString().ToLowerInvariant()}");

        public bool TryNavigateToSettings() => Open(WebSite + "settings/");

        public bool TryNavigateToUpgradeToPremimum() => Open(WebSite + "pricing/");

        /// <summary>
        /// The link id is escaped as one path segment, and a null id gives an empty segment.
        /// </summary>
        public bool TryNavigateToAnalyticsDetails(string linkId) => Open($"{WebSite}pitch/analytics/{Uri.EscapeDataString(linkId ?? string.Empty)}/");

        /// <summary>
        /// The same address the link's card shows and copies.
        /// </summary>
        public bool TryNavigateToLink(string linkId) => Open($"{PresentationViewAddress}{linkId}/");

        public bool TryNavigateToAnalytics() => Open(WebSite + "pitch/analytics/");

        /// <summary>
        /// Starts the installed core app, or opens its dashboard when it is not installed.
        /// </summary>
        public bool TryNavigateToCoreApp()
        {
            // Without a launcher, the dashboard opens in the browser and the result reflects that
            // start. With a launcher, it chooses between the app and the dashboard, and true is
            // returned without its outcome being known.
            if (otherProductLauncher == null)
            {
                return Open(CoreAppDashboardAddress);
            }

            otherProductLauncher.OpenOtherAppOrWebDashboard(CoreAppDashboardAddress);
            return true;
        }

        public bool TrySelectInExplorer(string path)
        {
            // Only an existing file or folder is passed on; the quotes keep a path with spaces or
            // commas as one /select argument.
            if (string.IsNullOrEmpty(path) || !(File.Exists(path) || Directory.Exists(path)))
            {
                return false;
            }

            return Start(new ProcessStartInfo("explorer.exe", $"/select,\"{path}\""));
        }

        private string International(string address, bool intl)
        {
            // For example, a German interface culture appends ?lang=de; this relies on the address
            // having no query yet, which holds for each caller here.
            return intl ? $"{address}?lang={localizationManager.CurrentUICulture.TwoLetterISOLanguageName}" : address;
        }

        private static bool Open(string address)
        {
            // UseShellExecute hands the address to its registered handler instead of trying to run
            // it as an executable.
            return Start(new ProcessStartInfo(address) { UseShellExecute = true });
        }

        private static bool Start(ProcessStartInfo startInfo)
        {
            try
            {
                // The returned Process is disposed at once because nothing waits on it; a null
                // return, when no new process is started, still counts as success.
                Process.Start(startInfo)?.Dispose();
                return true;
            }
            catch (Exception e) when (e is Win32Exception || e is InvalidOperationException || e is FileNotFoundException)
            {
                // A start that fails for lack of a handler, a missing file or an unusable start
                // info gives false.
                return false;
            }
        }
    }
}

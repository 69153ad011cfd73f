/*
 * Factory for Pitch drop-down menus that holds the shared services and hands them to each new help
 * menu or opened-windows menu. Each menu gets a text resolver that looks up translations either in
 * a culture chosen at creation time or without a culture argument. Every Create call returns a new
 * IDisposable menu that owns its own subscriptions, so the caller must dispose it.
 */
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Interfaces;
using System;
using System.Globalization;

namespace Lorvino.Pitch.Utils.UI
{
    public class PitchDropDownMenuProvider : IPitchDropDownMenuProvider
    {
        private readonly ITranslationManager translationManager;
        private readonly ILocalizationManager localizationManager;

        private readonly ILorvinoWindowManager lorvinoWindowManager;
        private readonly IUriNavigator uriNavigator;
        private readonly ISettingsViewModel settingsViewModel;
        private readonly IHomeViewModel homeViewModel;
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly ISchedulerHelper schedulerHelper;
        private readonly IFilterViewModel filterViewModel;
        private readonly IAutoUpdateManager autoUpdateManager;

        public PitchDropDownMenuProvider(
            ITranslationManager translationManager,
            ILocalizationManager localizationManager,
            ILorvinoWindowManager lorvinoWindowManager,
            IUriNavigator uriNavigator,
            ISettingsViewModel settingsViewModel,
            IHomeViewModel homeViewModel,
            IDialogDisplayer dialogDisplayer,
            ISchedulerHelper schedulerHelper,
            IFilterViewModel filterViewModel,
            IAutoUpdateManager autoUpdateManager
        )
        {
            this.translationManager = translationManager;
            this.localizationManager = localizationManager;
            this.lorvinoWindowManager = lorvinoWindowManager;
            this.uriNavigator = uriNavigator;
            this.settingsViewModel = settingsViewModel;
            this.homeViewModel = homeViewModel;
            this.dialogDisplayer = dialogDisplayer;
            this.schedulerHelper = schedulerHelper;
            this.filterViewModel = filterViewModel;
            this.autoUpdateManager = autoUpdateManager;
        }

        /// <summary>
        /// Passing isInsideTheEditor switches the menu to its editor layout, with a dashboard entry
        /// and no empty placeholder. The default builds the layout used outside the editor.
        /// </summary>
        public PitchOpenedLorvinoWindowsDropDownMenu CreateOpenLorvinoWindowsMenu(CultureInfo cultureInfo = null, bool isInsideTheEditor = false)
        {
            return new PitchOpenedLorvinoWindowsDropDownMenu(localizationManager, lorvinoWindowManager, filterViewModel,
                                                           GetTextResolver(cultureInfo), isInsideTheEditor);
        }

        /// <summary>
        /// Each call builds a separate help menu with its own update item and subscriptions.
        /// Calling it twice gives two independent menus that both need disposing.
        /// </summary>
        public PitchDropDownHelpMenu CreateHelpMenu(CultureInfo cultureInfo = null)
        {
            return new PitchDropDownHelpMenu(
                homeViewModel,
                settingsViewModel,
                uriNavigator,
                dialogDisplayer,
                localizationManager,
                lorvinoWindowManager,
                GetTextResolver(cultureInfo),
                schedulerHelper,
                autoUpdateManager
                );
        }

        /// <summary>
        /// Virtual, so a subclass can supply a different key-to-text lookup for every menu this
        /// factory builds.
        /// </summary>
        public virtual Func<string, string> GetTextResolver(CultureInfo cultureInfo = null)
        {
            // With a null culture, each lookup calls GetTranslation without a culture, so the
            // translation manager picks the culture on every call.
            if (cultureInfo == null)
            {
                return (key) => translationManager.GetTranslation(key);
            }

            // The given culture is captured in the closure. When CultureChanged rebuilds the menu
            // texts, they are still resolved in this fixed culture.
            return (key) => translationManager.GetTranslation(key, cultureInfo);
        }
    }
}

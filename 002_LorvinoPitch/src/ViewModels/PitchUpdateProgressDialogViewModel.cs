/*
 * Drives the application update dialog as a state machine. Setting State runs UpdateProperties,
 * which fills the title, description, progress bar and both buttons' visibility and texts from
 * translation keys for that state. Download and install events arrive through the IObserver
 * callbacks, which move State and feed ProgressValue and DownloadSizeInMB. While downloading, each
 * progress change rewrites the description from those two values. CreateNewResult looks up the
 * user action and the current State in a static table and falls back to Close for any pair the
 * table lacks.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Update;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.Update;

namespace Lorvino.Pitch.ViewModels
{
    public class PitchUpdateProgressDialogViewModel :
        DialogViewModelBase<PitchUpdateDialogResult, CommonUserAction>,
        IPitchUpdateProgressDialogViewModel
    {
        /// <summary>
        /// A percentage of the current step; a value of zero or below makes the bar indeterminate.
        /// </summary>
        private double progressValue;
        private long downloadSizeInMb;
        private readonly ITranslationManager translationManager;
        private UpdateProgressDialogState state;

        /// <summary>
        /// Read once at construction and used in the up-to-date and release-notes texts.
        /// </summary>
        private readonly string currentVersion;
        private readonly string appName;

        /// <summary>
        /// Changed only through the FutureVersion property, and read only when UpdateProperties
        /// builds the in-progress and release-notes texts.
        /// </summary>
        private string futureVersion;
        private string title;
        private bool isProgressVisible;
        private bool isDescriptionVisible;
        private bool isCloseButtonVisible;
        private string closeButtonText;
        private bool isDefaultButtonVisible;
        private string defaultButtonText;
        private string releaseNotes;
        private bool isReleaseNotesVisible;
        private string description;

        /// <summary>
        /// Captures the running version and the application title once; later changes to either
        /// source do not reach this dialog.
        /// </summary>
        public PitchUpdateProgressDialogViewModel(ITranslationManager translationManager, ILocalizationManager localizationManager, IEnvironmentInfoProvider environmentInfoProvider, IPitchApplication pitchApplication)
            : base(localizationManager)
        {
            this.translationManager = translationManager;
            this.currentVersion = environmentInfoProvider.AppVersion;
            this.appName = pitchApplication.Title;
        }
        
        /// <summary>
        /// Maps each button action, then each state, to the interaction the result reports. Close
        /// has entries for five states and Default for seven. Any other pair, such as Close in
        /// UpdateIsInProgress or Default in NoUpdateFound, falls through to Close in
        /// CreateNewResult. The table is static and is only read here, so one table serves every
        /// instance.
        /// </summary>
        private static readonly Dictionary<CommonUserAction, Dictionary<UpdateProgressDialogState, PitchUpdateUserInteractions>> UpdateProgressDialogStateMappingsLookup =
            new Dictionary<CommonUserAction, Dictionary<UpdateProgressDialogState, PitchUpdateUserInteractions>>
                {
                    {
                        CommonUserAction.Close, new Dictionary<UpdateProgressDialogState, PitchUpdateUserInteractions>
                        {
                            { UpdateProgressDialogState.CheckingForUpdate, PitchUpdateUserInteractions.Cancel },
                            { UpdateProgressDialogState.DownloadingUpdate, PitchUpdateUserInteractions.Cancel },
                            { UpdateProgressDialogState.Updating, PitchUpdateUserInteractions.Cancel },
                            { UpdateProgressDialogState.ShowReleaseNotes, PitchUpdateUserInteractions.NotNow },
                            { UpdateProgressDialogState.UpdateIsReady, PitchUpdateUserInteractions.NotNow }
                        }
                    },
                    {
                        CommonUserAction.Default, new Dictionary<UpdateProgressDialogState, PitchUpdateUserInteractions>
                        {
                            { UpdateProgressDialogState.ShowReleaseNotes, PitchUpdateUserInteractions.DownloadAndInstallUpdate },
                            { UpdateProgressDialogState.UpdateIsInProgress, PitchUpdateUserInteractions.ContinueUpdate },
                            { UpdateProgressDialogState.UpdateIsReady, PitchUpdateUserInteractions.RelaunchIt },
                            { UpdateProgressDialogState.DownloadingUpdate, PitchUpdateUserInteractions.RunInBackground },
                            { UpdateProgressDialogState.Updating, PitchUpdateUserInteractions.RunInBackground },
                            { UpdateProgressDialogState.ApplyingReleasesFailed, PitchUpdateUserInteractions.RetryUpdate },
                            { UpdateProgressDialogState.UpdateFailed, PitchUpdateUserInteractions.RetryUpdate },
                        }
                    },
                };

        #region Properties

        public bool IsDescriptionVisible
        {
            get { return isDescriptionVisible; }

            set
            {
                if (value == isDescriptionVisible)
                {
                    return;
                }

                isDescriptionVisible = value;
                NotifyOfPropertyChange("IsDescriptionVisible");
            }
        }
        
        public string Description
        {
            get { return description; }

            set
            {
                if (value == description)
                {
                    return;
                }

                description = value;
                NotifyOfPropertyChange("Description");
            }
        }

        public double ProgressValue
        {
            get { return progressValue; }
            set
            {
                // An unchanged value returns early, with no description rewrite and no
                // notification.
                if (value.Equals(progressValue))
                {
                    return;
                }

                progressValue = value;

                // The description is rebuilt only while downloading and only when progress
                // changes, so DownloadSizeInMB must already hold the new size when progress is
                // set.
                if (State == UpdateProgressDialogState.DownloadingUpdate)
                {
                    var translation = Translate("PitchDownloadingUpdatesDescription");
                    // This is size times percentage over a hundred, truncated toward zero by the
                    // cast: 80 MB at 25 gives 20, and at 33 gives 26.4, shown as 26.
                    var downloadedSize = (long)(DownloadSizeInMB * ProgressValue / 100);
                    Description = string.Format(translation, downloadedSize, DownloadSizeInMB);
                }

                NotifyOfPropertyChange("ProgressValue");
                // Raised here because IsProgressIndeterminate is computed from ProgressValue and
                // has no setter of its own.
                NotifyOfPropertyChange("IsProgressIndeterminate");
            }
        }

        public bool IsProgressVisible
        {
            get { return isProgressVisible; }

            set
            {
                if (value == isProgressVisible)
                {
                    return;
                }

                isProgressVisible = value;
                NotifyOfPropertyChange("IsProgressVisible");
            }
        }
        
        /// <summary>
        /// True at zero or below, so a fresh dialog and a reset to 0 both show an indeterminate
        /// bar.
        /// </summary>
        public bool IsProgressIndeterminate
        {
            get { return ProgressValue <= 0; }
        }

        public long DownloadSizeInMB
        {
            get { return downloadSizeInMb; }

            set
            {
                if (value == downloadSizeInMb)
                {
                    return;
                }

                downloadSizeInMb = value;
                NotifyOfPropertyChange("DownloadSizeInMB");
                // Raises a Description notification without recomputing the text. The text changes
                // only through the ProgressValue setter or UpdateProperties.
                NotifyOfPropertyChange("Description");
            }
        }

        public UpdateProgressDialogState State
        {
            get { return state; }

            // Unlike the other setters, this one has no equality check. Assigning the same state
            // again re-runs UpdateProperties and reapplies every text, which happens on each
            // download and install event.
            set
            {
                state = value;
                UpdateProperties();
                NotifyOfPropertyChange("State");
            }
        }

        public string Title
        {
            get { return title; }

            set
            {
                if (value == title)
                {
                    return;
                }

                title = value;
                NotifyOfPropertyChange("Title");
            }
        }

        public bool IsCloseButtonVisible
        {
            get { return isCloseButtonVisible; }

            set
            {
                if (value == isCloseButtonVisible)
                {
                    return;
                }

                isCloseButtonVisible = value;
                NotifyOfPropertyChange("IsCloseButtonVisible");
            }
        }

        public string CloseButtonText
        {
            get { return closeButtonText; }

            set
            {
                if (value == closeButtonText)
                {
                    return;
                }

                closeButtonText = value;
                NotifyOfPropertyChange("CloseButtonText");
            }
        }

        public bool IsDefaultButtonVisible
        {
            get { return isDefaultButtonVisible; }

            set
            {
                if (value == isDefaultButtonVisible)
                {
                    return;
                }

                isDefaultButtonVisible = value;
                NotifyOfPropertyChange("IsDefaultButtonVisible");
            }
        }

        public string DefaultButtonText
        {
            get { return defaultButtonText; }

            set
            {
                if (value == defaultButtonText)
                {
                    return;
                }

                defaultButtonText = value;
                NotifyOfPropertyChange("DefaultButtonText");
            }
        }

        public string ReleaseNotes
        {
            get { return releaseNotes; }

            set
            {
                if (value == releaseNotes)
                {
                    return;
                }

                releaseNotes = value;
                NotifyOfPropertyChange("ReleaseNotes");
            }
        }

        public string FutureVersion
        {
            get { return futureVersion; }

            set
            {
                if (value == futureVersion)
                {
                    return;
                }

                futureVersion = value;
                NotifyOfPropertyChange("FutureVersion");
            }
        }

        public bool IsReleaseNotesVisible
        {
            get { return isReleaseNotesVisible; }

            set
            {
                if (value == isReleaseNotesVisible)
                {
                    return;
                }

                isReleaseNotesVisible = value;
                NotifyOfPropertyChange("IsReleaseNotesVisible");
            }
        }

        #endregion

        /// <summary>
        /// Writes the visible properties through their own setters, so each one notifies only if
        /// its value changed. Cases that hide the description or a button leave its previous text
        /// in place.
        /// </summary>
        private void UpdateProperties()
        {
            switch (State)
            {
                case UpdateProgressDialogState.CheckingForUpdate:
                    Title = Translate("PitchCheckingForUpdates");
                    IsProgressVisible = true;
                    IsDescriptionVisible = false;
                    IsCloseButtonVisible = true;
                    CloseButtonText = Translate("CancelButton");
                    IsDefaultButtonVisible = false;
                    IsReleaseNotesVisible = false;
                    break;
                // The description is left to the ProgressValue setter, which formats the
                // downloaded and total size.
                case UpdateProgressDialogState.DownloadingUpdate:
                    Title = Translate("PitchDownloadingUpdates");
                    IsProgressVisible = true;
                    IsDescriptionVisible = true;
                    IsCloseButtonVisible = true;
                    CloseButtonText = Translate("CancelButton");
                    IsDefaultButtonVisible = true;
                    DefaultButtonText = Translate("PitchUpdaterRunInBackground");
                    IsReleaseNotesVisible = false;
                    break;
                // The description combines the application name with the version captured at
                // construction.
                case UpdateProgressDialogState.NoUpdateFound:
                    Title = Translate("PitchUpdaterYouAreUpToDateTitle");
                    IsProgressVisible = false;
                    IsDescriptionVisible = true;
                    Description = string.Format(Translate("PitchUpdaterYouAreUpToDateDescription"), appName, currentVersion);
                    IsCloseButtonVisible = false;
                    IsDefaultButtonVisible = true;
                    // This calls translationManager directly, which Translate wraps, so the text
                    // comes out the same as in the other cases.
                    DefaultButtonText = translationManager.GetTranslation("OkButton");
                    IsReleaseNotesVisible = false;
                    break;
                case UpdateProgressDialogState.Updating:
                    Title = Translate("PitchUpdaterInstallingUpdates");
                    IsProgressVisible = true;
                    IsDescriptionVisible = false;
                    IsCloseButtonVisible = true;
                    CloseButtonText = Translate("CancelButton");
                    IsDefaultButtonVisible = true;
                    DefaultButtonText = Translate("PitchUpdaterRunInBackground");
                    IsReleaseNotesVisible = false;
                    break;
                // Both failure states share one set of texts, and in the lookup table both map
                // Default to RetryUpdate.
                case UpdateProgressDialogState.ApplyingReleasesFailed:
                case UpdateProgressDialogState.UpdateFailed:
                    Title = Translate("PitchUpdaterApplyingReleasesFailed");
                    IsProgressVisible = false;
                    IsDescriptionVisible = true;
                    Description = Translate("PitchUpdaterApplyingReleasesFailedDescription");
                    IsCloseButtonVisible = true;
                    CloseButtonText = Translate("CancelButton");
                    IsDefaultButtonVisible = true;
                    DefaultButtonText = Translate("RetryButton");
                    IsReleaseNotesVisible = false;
                    break;
                case UpdateProgressDialogState.CheckingForUpdateFailed:
                    Title = Translate("PitchCheckingForUpdatesFailed");
                    IsProgressVisible = false;
                    IsDescriptionVisible = true;
                    Description = Translate("PitchCheckingForUpdatesFailedDescription");
                    IsCloseButtonVisible = false;
                    IsDefaultButtonVisible = true;
                    DefaultButtonText = Translate("OkButton");
                    IsReleaseNotesVisible = false;
                    break;
                case UpdateProgressDialogState.DownloadingUpdatesFailed:
                    Title = Translate("PitchUpdaterDownloadingUpdatesFailed");
                    IsProgressVisible = false;
                    IsDescriptionVisible = true;
                    Description = Translate("PitchUpdaterDownloadingUpdatesFailedDescription");
                    IsCloseButtonVisible = false;
                    IsDefaultButtonVisible = true;
                    DefaultButtonText = Translate("OkButton");
                    IsReleaseNotesVisible = false;
                    break;
                case UpdateProgressDialogState.UpdateIsReady:
                    Title = string.Format(Translate("PitchUpdaterUpdateIsReadyTitle"), appName);
                    IsProgressVisible = false;
                    IsDescriptionVisible = true;
                    Description = Translate("PitchUpdaterUpdateIsReadyDescription");
                    IsCloseButtonVisible = true;
                    CloseButtonText = Translate("PitchUpdaterNotNowButton");
                    IsDefaultButtonVisible = true;
                    DefaultButtonText = Translate("PitchUpdaterRelaunchItNowButton");
                    IsReleaseNotesVisible = false;
                    break;
                // The description uses FutureVersion as it is at this moment, so FutureVersion
                // must be set before State becomes UpdateIsInProgress or ShowReleaseNotes. A later
                // change to FutureVersion does not rewrite the text.
                case UpdateProgressDialogState.UpdateIsInProgress:
                    Title = Translate("PitchUpdaterUpdateIsInProgress");
                    IsProgressVisible = false;
                    IsDescriptionVisible = true;
                    Description = string.Format(Translate("PitchUpdaterUpdateIsInProgressDescription"), appName, FutureVersion);
                    IsCloseButtonVisible = true;
                    CloseButtonText = Translate("PitchUpdaterStopUpdateButton");
                    IsDefaultButtonVisible = true;
                    DefaultButtonText = Translate("PitchUpdaterContinueUpdate");
                    IsReleaseNotesVisible = false;
                    break;
                // Only this state and ShowReleaseNotesOnStartup show the release notes area.
                case UpdateProgressDialogState.ShowReleaseNotes:
                    Title = string.Format(Translate("PitchUpdaterNewAppVersionIsAvailableTitle"), appName);
                    IsProgressVisible = false;
                    IsDescriptionVisible = true;
                    Description = string.Format(Translate("PitchUpdaterShowReleaseNotesDescription"), appName, FutureVersion, currentVersion);
                    IsCloseButtonVisible = true;
                    CloseButtonText = Translate("PitchUpdaterNotNowButton");
                    IsDefaultButtonVisible = true;
                    DefaultButtonText = Translate("PitchUpdaterDownloadAndInstallUpdateButton");
                    IsReleaseNotesVisible = true;
                    break;
                case UpdateProgressDialogState.ShowReleaseNotesOnStartup:
                    Title = string.Format(Translate("PitchUpdaterYouAreNowUpToDateTitle"), appName);
                    IsProgressVisible = false;
                    IsDescriptionVisible = true;
                    Description = Translate("PitchUpdaterShowReleaseNotesOnStartupDescription");
                    IsCloseButtonVisible = false;
                    IsDefaultButtonVisible = true;
                    DefaultButtonText = Translate("CloseButton");
                    IsReleaseNotesVisible = true;
                    break;
                // A state with no case throws out of the State setter after the field is stored
                // but before the State notification, so every new state needs a case here.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private string Translate(string translationKey)
        {
            return translationManager.GetTranslation(translationKey);
        }

        /// <summary>
        /// The dialog is always parented to the main window.
        /// </summary>
        public override WindowId ParentWindowId
        {
            get { return WindowId.MainWindow; }
        }

        /// <summary>
        /// Default is the action covered by the second column of the lookup table; for example, in
        /// UpdateIsReady it maps to RelaunchIt.
        /// </summary>
        public void DefaultAction()
        {
            DialogResult = CommonUserAction.Default;
        }

        protected override void InitializeUI()
        {
        }

        /// <summary>
        /// There are two lookups, action first and then the current State, and a miss at either
        /// level returns a Close result. For example, Close while DownloadingUpdate gives Cancel,
        /// Default in ShowReleaseNotes gives DownloadAndInstallUpdate, and Default in
        /// CheckingForUpdate gives Close.
        /// </summary>
        public override PitchUpdateDialogResult CreateNewResult(CommonUserAction dialogAction)
        {
            Dictionary<UpdateProgressDialogState, PitchUpdateUserInteractions> updateProgressDialogStateToUpdateUserInteractionsMapping;
            if (UpdateProgressDialogStateMappingsLookup.TryGetValue(dialogAction, out updateProgressDialogStateToUpdateUserInteractionsMapping))
            {
                PitchUpdateUserInteractions updateUserInteraction;
                if (updateProgressDialogStateToUpdateUserInteractionsMapping.TryGetValue(State, out updateUserInteraction))
                {
                    return new PitchUpdateDialogResult(updateUserInteraction);
                }
            }

            return new PitchUpdateDialogResult(PitchUpdateUserInteractions.Close);
        }
        
        #region IObserver<TUpdateEvent>

        /// <summary>
        /// Explicit implementations are needed because both observer interfaces declare
        /// OnError(Exception) and OnCompleted() with identical signatures. The OnNext overloads
        /// differ by parameter type and stay public. The exception is not inspected; the failure
        /// state alone sets the texts.
        /// </summary>
        void IObserver<DownloadingUpdate>.OnError(Exception error)
        {
            State = UpdateProgressDialogState.DownloadingUpdatesFailed;
        }

        /// <summary>
        /// An install error uses ApplyingReleasesFailed, which shares its texts and its retry
        /// mapping with UpdateFailed.
        /// </summary>
        void IObserver<InstallingUpdate>.OnError(Exception error)
        {
            State = UpdateProgressDialogState.ApplyingReleasesFailed;
        }

        /// <summary>
        /// The order matters. State comes first so the download texts are in place, then the size,
        /// then progress, so the rebuilt description uses this event's size.
        /// </summary>
        public void OnNext(DownloadingUpdate downloadUpdateEvent)
        {
            State = UpdateProgressDialogState.DownloadingUpdate;
            DownloadSizeInMB = downloadUpdateEvent.DownloadSizeInMB;
            ProgressValue = downloadUpdateEvent.ProgressValue;
        }

        /// <summary>
        /// Install progress leaves the description alone, since the Updating state hides it.
        /// </summary>
        public void OnNext(InstallingUpdate installUpdateEvent)
        {
            State = UpdateProgressDialogState.Updating;
            ProgressValue = installUpdateEvent.ProgressValue;
        }

        /// <summary>
        /// Resets progress to 0 so the bar turns indeterminate; State stays as it was until an
        /// install event or an error arrives.
        /// </summary>
        void IObserver<DownloadingUpdate>.OnCompleted()
        {
            ProgressValue = 0;
        }

        /// <summary>
        /// Finishing the install stream moves to UpdateIsReady, whose buttons map to NotNow and
        /// RelaunchIt.
        /// </summary>
        void IObserver<InstallingUpdate>.OnCompleted()
        {
            State = UpdateProgressDialogState.UpdateIsReady;
        }

        #endregion
    }
}

/*
 * Tracks whether the desktop onboarding popup should show and publishes every change through a
 * BehaviorSubject, so each subscriber immediately receives the current value. The state comes from
 * a user setting whose true value hides onboarding. UpdateOnboardingEnabledAsync first reads the
 * local setting. If it is not true, the method consults the server copy and writes true locally
 * when the server has it. If the local copy is already true, it pushes true to the server in the
 * background. Opening the first child window clears the flag, as does calling ClearOnboardingFlag
 * directly.
 */
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Common.Utils;
using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace Lorvino.Pitch.Utils
{
    public class PitchOnboardingProvider : IPitchOnboardingProvider
    {
        /// <summary>
        /// Descriptors owned by this user id count as onboarding content in IsOnboardingLorvino.
        /// </summary>
        private static readonly UserId OnboardingCreatorUserId = UserId.Create("211651161");
        private readonly IEditorUserSettingsStorage editorUserSettingsStorage;
        private readonly List<IDisposable> subscriptions;
        private readonly BehaviorSubject<bool> onboardingStateChangedSubject;
        private bool isOnboardingEnabled;
        private const string OnboardingSettingKey = "HIDE_DESKTOP_ONBOARDING_POPUP";

        public bool IsOnboardingEnabled
        {
            get 
            {
                return isOnboardingEnabled;
            }
            private set
            {
                isOnboardingEnabled = value;
                // Publishes on every assignment, even when the value has not changed.
                onboardingStateChangedSubject.OnNext(isOnboardingEnabled);
            }
        }

        public IObservable<bool> OnboardingStateChanged => onboardingStateChangedSubject;

        public PitchOnboardingProvider(IEditorUserSettingsStorage editorUserSettingsStorage, IChildWindowStatusMonitor childWindowStatusMonitor)
        {
            this.editorUserSettingsStorage = editorUserSettingsStorage;
            // Starts as false, so subscribers see false until an update runs.
            onboardingStateChangedSubject = new BehaviorSubject<bool>(false);

            subscriptions = new List<IDisposable>{
                childWindowStatusMonitor.ChildWindowOpened.Take(1).Subscribe(_ => ClearOnboardingFlag())
            };
        }

        public bool IsOnboardingLorvino(LorvinoDescriptor descriptor)
        {
            return descriptor.OwnerId == OnboardingCreatorUserId;
        }

        public async Task UpdateOnboardingEnabledAsync()
        {
            if (await editorUserSettingsStorage.GetSettingValueAsync(OnboardingSettingKey) == true)
            {
                IsOnboardingEnabled = false;
                // Local state is set at once, while the server is brought in line without delaying
                // the caller. Exceptions from that background task are not observed here.
                Task.Run(SyncOnboardingOnServerAsync).Forget();
            }
            else
            {
                IsOnboardingEnabled = await SyncLocalOnboardingAsync();
            }
        }

        public void Dispose()
        {
            subscriptions.DisposeAll();
        }

        public void ClearOnboardingFlag()
        {
            // The storage call is not awaited, so the flag turns false before the write completes.
            editorUserSettingsStorage.ChangeUserSettingAsync(OnboardingSettingKey, true, true);
            IsOnboardingEnabled = false;
        }

        private async Task<bool> SyncLocalOnboardingAsync()
        {
            // Onboarding stays enabled unless the server value is exactly true; both null and
            // false count as enabled.
            var onboardingEnabledOnServer = !(await editorUserSettingsStorage.GetSettingValueOnServerAsync(OnboardingSettingKey) == true);
            if(!onboardingEnabledOnServer)
            {
                await editorUserSettingsStorage.ChangeUserSettingAsync(OnboardingSettingKey, true, false);
            }
            return onboardingEnabledOnServer;
        }

        private async Task SyncOnboardingOnServerAsync()
        {
            // Writes to the server only when its value is not already true, which avoids a
            // redundant update.
            if(await editorUserSettingsStorage.GetSettingValueOnServerAsync(OnboardingSettingKey) != true)
            {
                await editorUserSettingsStorage.ChangeUserSettingAsync(OnboardingSettingKey, true, true);
            }
        }
    }
}

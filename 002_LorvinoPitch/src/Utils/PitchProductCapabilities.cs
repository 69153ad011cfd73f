/*
 * Tracks what the signed-in account may do by recomputing every capability from the preferences
 * storage's account stream. Creation and multi-license state are exposed both as current values
 * and as streams, and upload blocking is fixed to false.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Pitch.Utils
{
    public class PitchProductCapabilities : IPitchProductCapabilities
    {
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly ISubject<bool> isMultiLicenseStateStream;
        private readonly ISubject<bool> isLorvinoCreationEnabledStream;

        public PitchProductCapabilities(IPreferencesDataStorage preferencesDataStorage)
        {
            this.preferencesDataStorage = preferencesDataStorage;
            // The replay buffer of one gives late subscribers the last creation flag, while the
            // multi-license stream starts at false before any account is seen.
            isLorvinoCreationEnabledStream = new ReplaySubject<bool>(bufferSize : 1);
            isMultiLicenseStateStream = new BehaviorSubject<bool>(false);

            ((IObservable<UserAccount>)preferencesDataStorage).Subscribe(HandleUserAccountChanged);
            // Calling the handler directly fills every capability from the current account at
            // construction, so the replay stream holds a value before any account change arrives.
            HandleUserAccountChanged(preferencesDataStorage.UserAccount);
        }

        public bool IsUploadBlocked => false;

        public IObservable<bool> IsUploadBlockedChanged => Observable.Return(false);

        public IObservable<bool> IsLorvinoCreationEnabledChanged => isLorvinoCreationEnabledStream;

        public bool IsLorvinoCreationEnabled => isLorvinoCreationEnabledStream.TakeFirstImmediatelyWithFallback(false);

        public bool IsMultiLicenseUser => isMultiLicenseStateStream.TakeFirstImmediatelyWithFallback(false);

        public IObservable<bool> IsMultiLicenseStateChanged => isMultiLicenseStateStream;

        public bool CanInviteForComment { get; private set; }

        public bool IsLiveLorvinoEnabled { get; private set; }

        public bool IsPitchAnalyticsAvailable { get; private set; }

        public virtual void HandleUserAccountChanged(UserAccount newUserAccount)
        {
            // The ?. with == true maps a null account to false, so all five capabilities read
            // false until an account is present.
            CanInviteForComment = newUserAccount?.IsShareForCommentingEnabled() == true;
            IsLiveLorvinoEnabled = newUserAccount?.IsLiveLorvinoEnabled() == true;
            IsPitchAnalyticsAvailable = newUserAccount?.IsPitchAnalyticsAvailable() == true;
            
            isLorvinoCreationEnabledStream.OnNext(newUserAccount?.IsPitchLorvinoCreationEnabled() == true);                
            isMultiLicenseStateStream.OnNext(newUserAccount?.Core?.IsEnabled == true);
        }
    }
}

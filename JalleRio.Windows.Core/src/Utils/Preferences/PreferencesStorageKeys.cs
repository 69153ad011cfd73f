namespace JalleRio.Windows.Core.Utils.Preferences
{
    /// <summary>
    /// Names of the values in the preferences storage. The "OldPitch" ones were written by earlier
    /// versions; they are read once to carry the values over, then removed.
    /// </summary>
    public static class PreferencesStorageKeys
    {
        public const string IsSidebarOpenedKey = "IsSidebarOpened";

        public const string UserAccountJsonKey = "UserAccountJson";
        public const string LicenseInformationJsonKey = "LicenseInformationJson";
        public const string SessionTokenKey = "SessionToken";
        public const string CsrfTokenKey = "CsrfToken";

        public const string OldPitchAccountJsonKey = "PitchAccountJson";
        public const string OldPitchIsLorvinoContentEnabledKey = "PitchIsLorvinoContentEnabled";
        public const string OldPitchIsPitchLorvinoCreationEnabledKey = "PitchIsPitchLorvinoCreationEnabled";
        public const string OldPitchIsShareForCommentingEnabledKey = "PitchIsShareForCommentingEnabled";
        public const string OldPitchIsLiveLorvinoEnabledKey = "PitchIsLiveLorvinoEnabled";
        public const string OldPitchIsValidKey = "PitchIsValid";
        public const string OldPitchIsPitchExpired = "PitchIsPitchExpired";
        public const string OldPitchValidUntil = "PitchValidUntil";
        public const string OldPitchIsInTrial = "PitchIsInTrial";
        public const string OldPitchTrialExpiryWarningWasSeen = "PitchTrialExpiryWarningWasSeen";
    }
}

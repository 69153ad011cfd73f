namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// A value of a structured log entry's "feature" field; the member name is what gets written.
    /// </summary>
    public enum FeatureLogFieldValues
    {
        Normal,
        Pitch,
        Dashboard,
        Onboarding,
        GetStartedExperience,
        Export,
        Share,
        SharingPrivacy,
        Privacy,
        Commenting,
        LiveLorvino,
        Analytics,
        Paywall,
        TrialNotification,
        GracePeriodNotification
    }
}

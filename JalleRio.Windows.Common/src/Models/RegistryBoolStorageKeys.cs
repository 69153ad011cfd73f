namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Names of the yes/no values in the registry storage.
    /// </summary>
    public enum RegistryBoolStorageKeys
    {
        ShowWhatsNewDialogAfterSilentRestart,
        IgnoreDeltaUpdates
    }
}

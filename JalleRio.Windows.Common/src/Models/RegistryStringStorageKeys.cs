namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Names of the text values in the registry storage.
    /// </summary>
    public enum RegistryStringStorageKeys
    {
        SquirrelPitchUpdateUrl,
        SquirrelPitchReleaseNotesUrl
    }
}

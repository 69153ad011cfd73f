namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Why building the offline (portable) package of a presentation failed.
    /// </summary>
    public enum PortableCreationResultKind
    {
        CannotConvertLorvino,
        CannotProcessPdomObjects,
        UnableToCopyPdfAssetFile,
        MissingContent
    }
}

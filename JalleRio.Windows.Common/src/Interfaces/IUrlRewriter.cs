namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Rewrites hosted media links to one canonical form.
    /// </summary>
    public interface IUrlRewriter
    {
        string UniformS3Url(string url);
    }
}

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A presentation as an online folder listing returns it.
    /// </summary>
    public class RemoteLorvinoInFolder : RemoteLorvino
    {
        /// <summary>
        /// The presentation's schema version, e.g. "2".
        /// </summary>
        public string Schema { get; set; }
    }
}

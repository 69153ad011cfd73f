namespace JalleRio.Windows.Core.Interfaces.Platform
{
    public interface IEnvironmentInfoProvider
    {
        bool IsWindows10CreatorsOrHigher { get; }

        /// <summary>
        /// The program's version, e.g. "1.2.3".
        /// </summary>
        string AppVersion { get; }
    }
}

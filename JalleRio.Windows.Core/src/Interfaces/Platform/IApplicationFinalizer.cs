namespace JalleRio.Windows.Core.Interfaces.Platform
{
    public interface IApplicationFinalizer
    {
        /// <summary>
        /// Stops background work and stores what must survive when the program exits.
        /// </summary>
        void OnApplicationExit();
    }
}

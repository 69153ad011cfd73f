namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Lets one operation run at a time: whoever acquires it holds it until releasing it.
    /// </summary>
    public interface ISingleExecutor
    {
        /// <summary>
        /// Returns false without waiting when it is already held.
        /// </summary>
        bool TryToAcquire();

        void Release();
    }
}

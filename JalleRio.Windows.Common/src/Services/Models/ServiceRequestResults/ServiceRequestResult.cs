namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// The answer of one backend request with its parsed content.
    /// </summary>
    public class ServiceRequestResult<T>
    {
        private readonly bool succeeded;

        /// <param name="succeeded">The backend answered with a success status.</param>
        /// <param name="content">The parsed body; null when there was none or it could not be read.</param>
        public ServiceRequestResult(bool succeeded, T content)
        {
            this.succeeded = succeeded;
            Content = content;
        }

        public T Content { get; }

        /// <summary>
        /// True only for a successful answer whose content could be read.
        /// </summary>
        public bool IsValidResult()
        {
            return succeeded && Content != null;
        }
    }
}

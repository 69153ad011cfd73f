namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// The running WPF application of the program.
    /// </summary>
    public interface IPitchApplication
    {
        string Title { get; }

        /// <summary>
        /// The lorvino: link the program was started with, until it has been handled.
        /// </summary>
        string InitialSchemeUrl { get; set; }
    }
}

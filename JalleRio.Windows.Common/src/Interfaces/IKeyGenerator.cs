namespace JalleRio.Windows.Common.Interfaces
{
    public interface IKeyGenerator
    {
        /// <summary>
        /// A random key of letters and digits.
        /// </summary>
        string GenerateRandomKey(int length);
    }
}

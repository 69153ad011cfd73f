using System.Linq;
using System.Security.Cryptography;
using System.Text;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Platform
{
    /// <summary>
    /// The SHA-1 of the text's UTF-8 bytes, as 40 lower-case hex digits.
    /// </summary>
    public class HashProvider : IHashProvider
    {
        public string ComputeHash(string text)
        {
            return Sha1Hex(text);
        }

        public static string Sha1Hex(string text)
        {
            using (var sha1 = SHA1.Create())
            {
                return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)).Select(b => b.ToString("x2")));
            }
        }
    }
}

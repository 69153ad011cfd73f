/*
 * Builds a random key of the requested length from the 62 letters and digits, drawing one
 * cryptographically random byte per character.
 */
using System.Linq;
using System.Security.Cryptography;
using JalleRio.Windows.Common.Interfaces;

namespace JalleRio.Windows.Common.Utils
{
    public class KeyGenerator : IKeyGenerator
    {
        private const string Characters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        public string GenerateRandomKey(int length)
        {
            var randomBytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(randomBytes);
            }

            // Byte 200 gives 200 % 62 = 14, the letter 'o'.
            return new string(randomBytes.Select(b => Characters[b % Characters.Length]).ToArray());
        }
    }
}

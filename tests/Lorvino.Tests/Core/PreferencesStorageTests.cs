/*
 * Checks that values written through the preferences storage are read back by a second instance
 * built on the same storage root, that a removed key reads as absent, that a default applies only
 * to missing keys, and that the written file does not hold a stored string as plain text. The root
 * is a unique temporary folder, deleted in the finally block.
 */
using System;
using System.IO;
using System.Text;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Utils.Preferences;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class PreferencesStorageTests
    {
        [Fact]
        public void SecureValuesOutliveTheInstanceAndAreNotStoredAsPlainText()
        {
            var root = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
            try
            {
                var paths = new StoragePaths(root);
                var storage = new PreferencesStorage(() => paths);
                storage.StoreSecure("SessionToken", "secret-token");
                storage.StoreSecure("IsSidebarOpened", false, true);
                storage.StoreSecure("PitchIsValid", true);
                storage.StoreSecure("Gone", "x");
                storage.Remove("Gone");

                // A separate instance over the same paths proves the values come from the file and
                // not from the first instance's memory.
                var reread = new PreferencesStorage(() => paths);
                Assert.Equal("secret-token", (string)reread.GetSecureValue("SessionToken"));
                // The stored false wins over the default true passed here, while the missing key
                // below falls back to its default.
                Assert.False(reread.GetSecureValue("IsSidebarOpened", true));
                Assert.True(reread.GetSecureValue("PitchIsValid"));
                Assert.Null((string)reread.GetSecureValue("Gone"));
                Assert.True(reread.GetSecureValue("Missing", true));

                // The file is decoded as UTF-8 text and must not contain the token verbatim.
                var fileText = Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(root, PreferencesStorage.FileName)));
                Assert.DoesNotContain("secret-token", fileText);
            }
            finally
            {
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }

        /// <summary>
        /// Every path it reports is built from the one root folder; GetTemporaryFile returns null.
        /// </summary>
        private class StoragePaths : IUserStoragePathProvider
        {
            public StoragePaths(string root) => LorvinoStorageRoot = root;
            public string LorvinoStorageRoot { get; }
            public string GetLorvinoFilesRootPath(Lid lid) => Path.Combine(LorvinoStorageRoot, lid.Value);
            public string GetPrezisContentPath() => LorvinoStorageRoot;
            public TemporaryFile GetTemporaryFile() => null;
        }
    }
}

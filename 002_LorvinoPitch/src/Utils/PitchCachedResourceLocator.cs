/*
 * Moves template and base resource paths from the install folder into user storage under the
 * Lorvino storage root. Every template path getter in the base class derives from
 * GetTemplatesFolderPath, so they all follow this override.
 */
using System.IO;
using JalleRio.Windows.Common.Interfaces;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Utils;

namespace Lorvino.Pitch.Utils
{
    public class PitchCachedResourceLocator : PitchInstalledResourceLocator, IPitchCachedResourceLocator
    {
        private readonly IPreferencesDataStorage preferencesDataStorage;

        public PitchCachedResourceLocator(IUserStoragePathProvider userStoragePathProvider, IPreferencesDataStorage preferencesDataStorage) : base(userStoragePathProvider)
        {
            this.preferencesDataStorage = preferencesDataStorage;
        }

        public override string GetTemplatesFolderPath()
        {
            // Templates are kept per user, for example <root>\Templates\<user id>. The id is read
            // from preferences on each call, so the path follows the current account.
            return Path.Combine(userStoragePathProvider.LorvinoStorageRoot, TemplatesFolderName, preferencesDataStorage.UserAccount.UserId.Value);
        }

        protected override string GetBaseResourcesFolderPath()
        {
            return Path.Combine(userStoragePathProvider.LorvinoStorageRoot, "Resources");
        }
    }
}

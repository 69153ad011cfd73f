using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Descriptors of new presentations: owned and editable by the signed-in user, with their
    /// content on this computer, modified now.
    /// </summary>
    public class LorvinoDescriptorFactory : ILorvinoDescriptorFactory
    {
        private readonly IPreferencesDataStorage preferencesDataStorage;

        public LorvinoDescriptorFactory(IPreferencesDataStorage preferencesDataStorage)
        {
            this.preferencesDataStorage = preferencesDataStorage;
        }

        public LorvinoDescriptor CreateLocal(Lid lid)
        {
            return new LorvinoDescriptor(lid)
            {
                OwnerId = preferencesDataStorage.UserAccount?.UserId,
                CanEdit = true,
                IsDownloaded = true,
                LastModifiedAt = DateTimeExtensions.NowBudapestLocalTime()
            };
        }
    }
}

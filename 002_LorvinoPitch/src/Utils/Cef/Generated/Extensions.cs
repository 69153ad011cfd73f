using JalleRio.Windows.Core.Models.Lorvino;

// ReSharper disable once CheckNamespace
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public static class Extensions
    {
        public static LorvinoMetadata ToLorvinoMetadata(this LorvinoDescriptor LorvinoDescriptor)
        {
            // The owner ID is read once and used for both owner_id and owner.id, so the two match.
            var ownerId = LorvinoDescriptor.OwnerId.IntegerValue;
            return new LorvinoMetadata
            {
                id = LorvinoDescriptor.Oid?.Value,
                desktopId = LorvinoDescriptor.Lid?.Value,
                title = LorvinoDescriptor.Title,
                thumb_url = LorvinoDescriptor.ThumbnailUrl,
                description = LorvinoDescriptor.Description,
                copyright = LorvinoDescriptor.Copyright ? 1 : 0,
                owner_id = ownerId,
                owner = new LorvinoOwner {id = ownerId},
                current_version = LorvinoDescriptor.SyncedVersion == null ? (int?) null : (int) LorvinoDescriptor.SyncedVersion.GetValueOrDefault(),
                schema_version = LorvinoDescriptor.SchemaVersion
            };
        }
    }
}

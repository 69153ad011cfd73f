/*
 * Builds an object of one type from an argument on each call.
 */
namespace JalleRio.Windows.Core.Interfaces.Sync
{
    public interface IObjectFactory<TObject, TArgs>
    {
        TObject Create(TArgs args);
    }
}

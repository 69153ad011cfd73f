/*
 * Loading progress events numbered from 1 (Loading) to 4 (LoadError).
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public enum LorvinoLoadingProgressEventType
    {
        Loading = 1,
        EditorReady,
        AllAssetsLoaded,
        LoadError
    }
}

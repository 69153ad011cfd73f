/*
 * Video states: Pause is 1, Play is 2; zero is unnamed.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public enum VideoState
    {
        Pause = 1,
        Play
    }
}

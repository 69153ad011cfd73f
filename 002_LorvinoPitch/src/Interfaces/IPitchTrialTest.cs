namespace Lorvino.Pitch.Interfaces
{
    /// <summary>
    /// Marks the authenticator whose licence state (trial or paid) the app tests; the licence
    /// members themselves come with IUserAuthenticator.
    /// </summary>
    public interface IPitchTrialTest
    {
    }
}

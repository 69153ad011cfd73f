namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// How refreshing the stored sign-in token and user account ended.
    /// </summary>
    public enum RefreshStoredAuthAndAccountResult
    {
        Success,
        NotAuthenticated,
        Failed
    }
}

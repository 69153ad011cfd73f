namespace JalleRio.Windows.Common.Services.Models.Tokens
{
    /// <summary>
    /// A token the conversion service issues for the next step of a conversion (start, status
    /// check or finish) and expects back in that step's request.
    /// </summary>
    public class MediaConversionToken
    {
        public string Token { get; set; }
    }
}

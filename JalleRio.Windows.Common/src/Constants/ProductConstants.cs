namespace JalleRio.Windows.Common.Constants
{
    public static class ProductConstants
    {
        public const string LorvinoPitchExeFileNameWithExtension = "Lorvino.Pitch.exe";

        /// <summary>
        /// The pack URI of the program's own resources; a resource path is appended directly.
        /// </summary>
        public const string LorvinoPitchExeResourcePackName = "pack://application:,,,/Lorvino.Pitch;component/";
    }
}

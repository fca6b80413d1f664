namespace Zenvodor.XQuest1.Platforms
{
    /// <summary>
    /// Platform services the game reaches through one static entry point.
    /// </summary>
    public class PlatformContext
    {
        /// <summary>
        /// Reader of compressed (downloaded) quest files.
        /// </summary>
        public static readonly ZipEngine ZipEngine = new ZipEngine();
    }
}

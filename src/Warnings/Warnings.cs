/*
 * Holds warning texts shown in message boxes when Downloads or the mod list yields nothing to
 * install; the app keeps running after them.
 */
namespace Warnings
{
    public static class Warnings
    {
        public const string DownloadsEmpty = "Downloads folder is empty, download some mods before pressing install.";
        public const string DownloadsOld = "All files in Downloads folder have been downloaded too long ago (more than 2 months).";
        public const string DownloadsUnzipped = "All mods in Downloads folder may be uncompressed (BeamNG mods have to be compressed to .zip).";
    }
}

/*
 * Holds the message texts shown in error boxes, after which FatalError shuts the app down; each
 * text carries its own error number.
 */
namespace Errors
{
    public static class Errors
    {
        public const string SteamInstallationFolderNotFound = "Could not find steam installation. (Error 1)";
        public const string VDFFileNotFound = "Could not find libraryfolders.vdf (Error 2)";
        public const string VDFFileCorrupted = "libraryfolders.vdf is unreadable, it may be corrupted. (Error 3)";
        /// <summary>
        /// The \n splits the box into two lines and the escaped quotes mark the menu names.
        /// </summary>
        public const string BeamNGModFolderNotFound = "Could not find BeamNG.Drive mod folder. (Error 4)\nTry opening BeamNG and click \"Manage user folder\" > \"Reset folder location\"";
        public const string CannotFindDownloads = "Could not find downloads folder. (Error 5).";
    }
}

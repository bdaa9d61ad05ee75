/*
 * Shared fixed strings: the work folder name, template and icon paths, cache and element folder
 * paths, project file extensions and the default project name.
 */
namespace SelneTro.StorageService {
    class Constants {
        public const string AppWorkDirectory = "SolreVio SelneTro";
        public const string SystemResource = "Configs\\Templates\\";
        public const string SystemMusicIcon = "images\\defult\\music-icon.png";
        /// <summary>
        /// These paths have no root, so callers must join them to a base folder before use.
        /// </summary>
        public const string CacheRoot = @"AppData\Local\SolreVio SelneTro\";
        public const string ElementsDirectory = @"AppData\Local\SolreVio SelneTro\ElementsDirectory\";
        public const string CsharpProjectExtName = ".mmm";
        public const string CsharpTplProjectExtName = ".tpl";
        public const string RecentPojectExtName = ".projconfig";
        public const string ProjectName = "Untitled";
    }
}

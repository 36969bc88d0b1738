using contentStar;

namespace ContentStar
{
    /// <summary>
    /// Settings shared by every project and build helper
    /// </summary>
    public static class Globals
    {
        // Relative paths of the older rage builder and of the NG builder
        public const string RAGE_BUILDER_PATH = "tools\\bin\\ragebuilder.exe";
        public const string RAGE_BUILDER_PATH_NG = "tools_ng\\bin\\ragebuilder.exe";

        // Global maximum size of one RPF before it is divided, in bytes
        public const long MAX_SIZE_PER_RPF = 1024L * 1024L * 1024L;

        // Length of a full content ID such as UP0001-BLUS00000_00-0123456789ABCDEF
        public const int PS3_CID_FMT_LENGTH = 36;

        // Set by the caller; each project writes into its own folder below it
        public static string OUTPUT_DIRECTORY = "";

        // Exclusions applied to every project, empty until the caller fills it
        public static FileExclusions GLOBAL_FILE_EXCLUSIONS = new FileExclusions();
    } // Globals
} // ContentStar

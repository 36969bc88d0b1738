using System;
using RSG.Base.Configuration;
using System.Collections.Generic;
using System.Xml.Serialization;
using RSG.Platform;

namespace ContentStar
{
    /// <summary>
    /// Various helper methods used by all aspects of creating a content package
    /// </summary>
    public class BuildManager
    {
        #region Static Variables
        // This list has to be the same as depot vailues in config file
        private static string[] ms_platformNames = { "Independent", "pc", "x64", "ps3", "xbox360" , "ps4", "xboxone" };

        // This list has to be the same as rge Builder constants in RageBuilder.cs
        private static string[] ms_rbsPlatformNames = { "", "", "win64", "ps3", "xenon", "orbis", "durango" };

        // This is so we can save out nice tags for our build manager XML
        [FlagsAttribute()]
        public enum BuildPlatform
        {
            /// <summary>
            /// NONE takes bit 0 rather than zero, so it is a distinct flag that can be combined
            /// with others.
            /// </summary>
            [XmlEnum(Name = "none")]
            NONE   = ( 1 << 0 ),

            [XmlEnum(Name = "x64")]
            x64    = ( 1 << 1 ),

            [XmlEnum(Name = "xbox360")]
            xbox360 = ( 1 << 2 ),

            [XmlEnum(Name = "ps3")]
            ps3    = ( 1 << 3 ),

            [XmlEnum(Name = "xboxone")]
            xboxone = (1 << 4),

            [XmlEnum(Name = "ps4")]
            ps4    = ( 1 << 5 ),
        }

        // This is so we can save out nice tags for our build manager XML
        public enum BuildType
        {
            [XmlEnum(Name = "All")]
            ALL,

            [XmlEnum(Name = "Debug")]
            DEBUG, 

            [XmlEnum(Name = "Release")]
            RELEASE
        }

        // Build type
        private static BuildType ms_buildType = BuildType.DEBUG;
        #endregion // Static Variables
        #region Static Functions
        /// <summary>
        /// Takes a normal path and looks for platform names in it, returning a platform wildcard path if it does
        /// </summary>
        /// <param name="filePath">Full file path</param>
        public static void contractFilePath(ref string filePath)
        {
            foreach (string curName in ms_platformNames)
            {
                // Only whole folder segments between forward slashes are replaced. Backslash paths
                // and names at the start or end of the path stay unchanged.
                filePath = filePath.Replace("/" + curName + "/", "/%PLATFORM%/");
            }
        }

        /// <summary>
        /// Checks to see if the given file path is for a platform-specific file
        /// </summary>
        /// <param name="filePath">Full file path</param>
        /// <returns>True if this is a platformised file, false otherwise</returns>
        public static bool isPlatformPath(string filePath)
        {
            bool isPlatformPath = false;
            // Matching ignores case and accepts a platform name anywhere in the path, not only as
            // a folder.
            filePath = filePath.ToLower();
            foreach (string curName in ms_platformNames)
            {
                // OR-accumulates over all names, so one match is enough to mark the path as
                // platform-specific.
                isPlatformPath |= filePath.Contains(curName);
            }
            return isPlatformPath;
        }

        /// <summary>
        /// Takes a bitwise flag and then adds the specified platform to that flag
        /// </summary>
        /// <param name="buildInclusions">Integer to adjust</param>
        /// <param name="flag">bitwise value we want to add (should be of type BuildPlatform)</param>
        public static void addBuildInclusion(ref int buildInclusions, int flag)
        {
            // flag is a bit position, not a mask. For example, flag 3 sets value 8, and the
            // previous bits are kept.
            buildInclusions = (buildInclusions | (1 << flag));
        }

        /// <summary>
        /// Takes a the build inclusion flag and checks whether the specified flag is set - local to this system.
        /// </summary>
        /// <param name="buildInclusions">Flag to check</param>
        /// <param name="flag">Flag to see if its active(should be of type BuildPlatform)</param>
        /// <returns>True if the flag is active</returns>
        public static bool isIncludedInBuild(int buildInclusions, int flag)
        {
            // Uses the same bit-position convention as addBuildInclusion, so both must be given
            // the same kind of index.
            return (buildInclusions & (1 << flag)) != 0;
        }

        /// <summary>
        /// Given a platform, return the relative path to its rage builder
        /// </summary>
        /// <param name="targetPlatform">Platform to retrieve path for</param>
        /// <returns>Path to RB</returns>
        public static string getRageBuilderPath(RSG.Platform.Platform targetPlatform)
        {
            // Win32 goes with the older builder and Win64 with the NG builder. An unlisted
            // platform gets an empty path.
            if (targetPlatform == RSG.Platform.Platform.PS3 ||
                targetPlatform == RSG.Platform.Platform.Xbox360 ||
                targetPlatform == RSG.Platform.Platform.Win32)
            {
                return Globals.RAGE_BUILDER_PATH;
            }
            else if (targetPlatform == RSG.Platform.Platform.XboxOne ||
                     targetPlatform == RSG.Platform.Platform.PS4 ||
                     targetPlatform == RSG.Platform.Platform.Win64 )
            {
                return Globals.RAGE_BUILDER_PATH_NG;
            }

            return string.Empty;
        }

        public static List<RSG.Platform.Platform> getIncludedPlatforms(int targetsToBuild)
        {
            List<RSG.Platform.Platform> targetPlatforms = new List<RSG.Platform.Platform>();

            // Each Platform enum value is used as a bit position in targetsToBuild, so the mask
            // must have been built by addBuildInclusion with (int)platform.
            foreach ( RSG.Platform.Platform platform in Enum.GetValues(typeof(RSG.Platform.Platform)) )
            {
                if ( isIncludedInBuild(targetsToBuild, (int)platform ) )
                {
                    targetPlatforms.Add(platform);
                }
            }


            return targetPlatforms;
        }

        /// <summary>
        /// Gets the platform name as defined in the Rage Builder constants file
        /// </summary>
        /// <param name="targetPlatform">Platform to get name of</param>
        /// <returns></returns>
        public static string GetRbsPlatformName(RSG.Platform.Platform targetPlatform)
        {
            // Indexes by the enum's integer value, so the order of ms_rbsPlatformNames must follow
            // the Platform enum. Empty entries mean there is no builder name.
            return ms_rbsPlatformNames[(int)targetPlatform];
        }

        /// <summary>
        /// Gets the platform name as defined in the perforce depot path
        /// </summary>
        /// <param name="targetPlatform">Platform to get name of</param>
        /// <returns></returns>
        public static string GetDirectoryPlatformName(RSG.Platform.Platform targetPlatform)
        {
            // Also indexed by the enum value, so ms_platformNames must keep the Platform enum
            // order as well as the depot names.
            return ms_platformNames[(int)targetPlatform];
        }

        /// <summary>
        /// Gets the build type
        /// </summary>
        /// <returns></returns>
        public static BuildType GetBuildType()
        {
            return ms_buildType;
        }

        /// <summary>
        /// Sets the build type
        /// </summary>
        /// <param name="value">Build type to use</param>
        public static void SetBuildType(BuildType value)
        {
            // This is static, so the build type is shared by every project and caller in the
            // process.
            ms_buildType = value;
        }
        #endregion // Static Functions
    } // BuildManager
} // ContentStar

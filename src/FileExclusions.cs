using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ContentStar;

namespace contentStar
{
    /// <summary>
    /// One excluded path, for a build type and the platforms it applies to
    /// </summary>
    [Serializable()]
    public class FileExclusion
    {
        [XmlElement("Path")]
        public string m_path = ""; // excludes every file path that starts with it, ignoring case

        [XmlElement("BuildType")]
        public BuildManager.BuildType m_buildType = BuildManager.BuildType.ALL; // ALL means every build type

        [XmlElement("Platforms")]
        public BuildManager.BuildPlatform m_platforms; // flags of the platforms it applies to

        /// <summary>
        /// Checks whether this exclusion covers the given file path for the given build type
        /// </summary>
        public bool covers(string filePath, BuildManager.BuildType buildType)
        {
            return (m_buildType == BuildManager.BuildType.ALL || m_buildType == buildType) &&
                   filePath.StartsWith(m_path, StringComparison.OrdinalIgnoreCase);
        }
    } // FileExclusion

    /// <summary>
    /// A list of excluded paths, read from and written to XML
    /// </summary>
    [Serializable()]
    [XmlRoot("FileExclusions")]
    public class FileExclusions
    {
        [XmlElement("Exclusion")]
        public List<FileExclusion> m_exclusions = new List<FileExclusion>();

        /// <summary>
        /// Checks whether an exclusion for the build type covers the file path
        /// </summary>
        public bool IsExcluded(string filePath, BuildManager.BuildType buildType)
        {
            return m_exclusions.Any(exclusion => exclusion.covers(filePath, buildType));
        }

        /// <summary>
        /// Checks whether an exclusion for the build type covers the file path on every platform
        /// </summary>
        public bool IsFullyExcluded(string filePath, BuildManager.BuildType buildType)
        {
            BuildManager.BuildPlatform allPlatforms = Enum.GetValues(typeof(BuildManager.BuildPlatform)).Cast<BuildManager.BuildPlatform>().Aggregate((a, b) => a | b);
            return m_exclusions.Any(exclusion => exclusion.covers(filePath, buildType) && (exclusion.m_platforms & allPlatforms) == allPlatforms);
        }

        /// <summary>
        /// Removes the nodes excluded for the platform and the current build type
        /// </summary>
        /// <param name="nodes">List of nodes to cull</param>
        /// <param name="platform">Platform we want to build on</param>
        public void CullExcludedNodes(ref List<contentTreeNode> nodes, RSG.Platform.Platform platform)
        {
            // The flag is named like the platform's directory. Independent and pc have none, so take NONE
            BuildManager.BuildPlatform platformFlag;
            if (!Enum.TryParse(BuildManager.GetDirectoryPlatformName(platform), out platformFlag))
            {
                platformFlag = BuildManager.BuildPlatform.NONE;
            }

            BuildManager.BuildType buildType = BuildManager.GetBuildType();
            nodes.RemoveAll(node => m_exclusions.Any(exclusion => exclusion.covers(node.FullFilePath, buildType) && (exclusion.m_platforms & platformFlag) != 0));
        }
    } // FileExclusions
}

/*
 * Reads a Project from the XML file given as the first argument and fills in the fields the code
 * sets itself. It builds a two-branch tools configuration with three files under each branch,
 * registers a global field bank and one global exclusion, and picks platforms from the remaining
 * arguments. For each chosen platform it prints names, builder path, branch root, RPF threshold,
 * content IDs and the files left after culling. It then writes the project back as XML, wrapping
 * Serialize between preSerialise and postSerialise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ContentStar;
using contentStar;
using RSG.Base.Configuration;
using RSG.Platform;

namespace ContentStarExample
{
    /// <summary>
    /// Does the tool's part: loads a project XML, joins it to the tools' configuration and prints what the library
    /// gives for each platform named after the file (their directory names, all platforms when none is named)
    /// </summary>
    public static class Example
    {
        public static void Main(string[] args)
        {
            // The same serializer reads here and writes at the end, so the saved file has the
            // input's element layout.
            XmlSerializer serializer = new XmlSerializer(typeof(Project));
            Project project;
            // args[0] must be present; with no arguments this index throws before anything is
            // read.
            using (StreamReader reader = new StreamReader(args[0]))
            {
                project = (Project)serializer.Deserialize(reader);
            }
            // The title also names the saved file at the end and the project's own output folder.
            project.m_title = Path.GetFileNameWithoutExtension(args[0]);
            project.m_fullPath = Path.GetFullPath(args[0]);
            // The watcher covers the project file's folder; preSerialise switches its events off,
            // so it must be set before the save.
            project.m_projectWatcher = new FileSystemWatcher(Path.GetDirectoryName(project.m_fullPath));
            project.m_fileExclusions = new FileExclusions();
            // The tests expect OutputDirectory to be this folder joined with the title, e.g.
            // "x:\out" and "pack1" give "x:\out\pack1".
            Globals.OUTPUT_DIRECTORY = Path.Combine(Path.GetTempPath(), "contentstar");

            // The tools' configuration: one branch for the older platforms, one for the NG ones
            ConfigBranch dev = new ConfigBranch { Build = "X:\\project\\build\\dev" };
            ConfigBranch devNg = new ConfigBranch { Build = "X:\\project\\build\\dev_ng" };
            // Only the keys matter, with null values: the tests expect a platform's branch to be
            // the one whose Targets holds it.
            dev.Targets[Platform.PS3] = dev.Targets[Platform.Xbox360] = dev.Targets[Platform.Win32] = null;
            devNg.Targets[Platform.PS4] = devNg.Targets[Platform.XboxOne] = devNg.Targets[Platform.Win64] = null;
            ConfigProject tools = new ConfigProject();
            tools.Branches["dev"] = dev;
            tools.Branches["dev_ng"] = devNg;
            project.m_toolsProject = tools;

            // The Tag points back to the project; Program.decipherNodeImage casts it to Project.
            project.m_rootNode = new contentTreeNode { Tag = project };
            foreach (IBranch branch in tools.Branches.Values)
            {
                // A branch node's path is exactly branch.Build, which the tests show is how
                // getBranchRootNode finds it; children get Build plus the relative path.
                contentTreeNode branchNode = new contentTreeNode { FullFilePath = branch.Build };
                foreach (string file in new[] { "\\audio\\sfx.rpf", "\\levels\\map.rpf", "\\patch\\update.rpf" })
                {
                    branchNode.Nodes.Add(new contentTreeNode { FullFilePath = branch.Build + file });
                }
                project.m_rootNode.Nodes.Add(branchNode);
            }

            // Registering under the project's own bank name lets the content ID getters find these
            // parts; the tests show an unregistered name is blanked and reported as an error on
            // save.
            GlobalFieldsManager.GetInstance.m_banks[project.m_globalBankName] = new GlobalFields
            {
                m_titleID = "54540800",
                m_UScontentIDFirst = "UP0001", m_UScontentIDSecond = "BLUS00000",
                m_EUcontentIDFirst = "EP0001", m_EUcontentIDSecond = "BLES00000",
                m_JPNcontentIDFirst = "JP0001", m_JPNcontentIDSecond = "BLJM00000",
                m_PS4UScontentIDFirst = "UP0001", m_PS4UScontentIDSecond = "CUSA00000",
                m_PS4EUcontentIDFirst = "EP0001", m_PS4EUcontentIDSecond = "CUSA00001",
                m_PS4JPNcontentIDFirst = "JP0001", m_PS4JPNcontentIDSecond = "CUSA00002"
            };
            // m_buildType defaults to ALL, so every build type culls files under the dev audio
            // folder on ps3, matching by case-insensitive prefix.
            Globals.GLOBAL_FILE_EXCLUSIONS.m_exclusions.Add(new FileExclusion { m_path = dev.Build + "\\audio", m_platforms = BuildManager.BuildPlatform.ps3 });

            // Bit mask of chosen platforms; addBuildInclusion sets each platform's bit, and
            // getIncludedPlatforms lists them back in enum order.
            int targetsToBuild = 0;
            foreach (Platform platform in Enum.GetValues(typeof(Platform)))
            {
                // With only the file argument every platform is taken; otherwise an argument must
                // equal the directory name exactly, e.g. "xbox360".
                if (args.Length == 1 || args.Contains(BuildManager.GetDirectoryPlatformName(platform)))
                {
                    BuildManager.addBuildInclusion(ref targetsToBuild, (int)platform);
                }
            }

            foreach (Platform platform in BuildManager.getIncludedPlatforms(targetsToBuild))
            {
                // Null for a platform neither branch targets, such as Independent here; it then
                // gets an empty file list and prints "(none)".
                contentTreeNode branchRoot = project.getBranchRootNode(platform);
                List<contentTreeNode> files = branchRoot == null ? new List<contentTreeNode>() : branchRoot.Nodes.Cast<contentTreeNode>().ToList();
                // Removes nodes hit by global or project exclusions for this platform and the
                // current build type.
                project.cullExcludedNodes(ref files, platform);

                Console.WriteLine(platform + ": directory " + BuildManager.GetDirectoryPlatformName(platform) + ", builder " + BuildManager.GetRbsPlatformName(platform) + " at " + BuildManager.getRageBuilderPath(platform));
                Console.WriteLine("  branch root: " + (branchRoot == null ? "(none)" : branchRoot.FullFilePath));
                // Per the tests, Win32 and Win64 share the PC value, PS4 and XboxOne have their
                // own, and the rest get MAX_SIZE_PER_RPF.
                Console.WriteLine("  RPF division threshold: " + project.getRpfDivisionThreshold(platform));
                Console.WriteLine("  US content ID: " + project.getUSContentID(platform) + " (valid " + project.getUSBuildValid(platform) + ")");
                Console.WriteLine("  EU content ID: " + project.getEUContentID(platform) + " (valid " + project.getEUBuildValid(platform) + ")");
                Console.WriteLine("  JPN content ID: " + project.getJPNContentID(platform) + " (valid " + project.getJPNBuildValid(platform) + ")");
                Console.WriteLine("  Xbox content ID: " + project.getXboxContentID(platform));
                Console.WriteLine("  files: " + string.Join(", ", files.Select(node => node.FullFilePath)));
            }

            Console.WriteLine("Output directory: " + project.OutputDirectory);
            Directory.CreateDirectory(project.OutputDirectory);
            string savedPath = Path.Combine(project.OutputDirectory, project.m_title + ".xml");
            // The tests show preSerialise switches watcher events off and postSerialise switches
            // them back on, so writing the file itself raises no events.
            project.preSerialise();
            using (StreamWriter writer = new StreamWriter(savedPath))
            {
                serializer.Serialize(writer, project);
            }
            project.postSerialise();
            Console.WriteLine("Project written to " + savedPath);
        }
    }
}

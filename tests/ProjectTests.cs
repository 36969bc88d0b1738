/*
 * Unit tests for Project, BuildManager, the exclusion classes and the global bank manager, written
 * as asserts on their results. The bank table, global exclusions and build type are static, so the
 * constructor resets them before every test. Helpers build bare projects, exclusions and node
 * lists, and capture console output, which the error-path tests search for messages. Most tests
 * build their own objects and check one rule, often with a case on each side of it.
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
using Xunit;

namespace ContentStarTests
{
    // The build type, banks and global exclusions are static, so every test sits in this one class and runs in turn
    public class ProjectTests
    {
        /// <summary>
        /// IsFullyExcluded compares an exclusion's flags with all BuildPlatform values ORed
        /// together, and the assert at 800 needs this mask to cover them.
        /// </summary>
        private const BuildManager.BuildPlatform ALL_PLATFORMS = BuildManager.BuildPlatform.NONE | BuildManager.BuildPlatform.x64 | BuildManager.BuildPlatform.xbox360 |
                                                                 BuildManager.BuildPlatform.ps3 | BuildManager.BuildPlatform.xboxone | BuildManager.BuildPlatform.ps4;

        /// <summary>
        /// xUnit creates a new instance for each test, so this runs before every one; DEBUG is
        /// restored because one test switches to RELEASE.
        /// </summary>
        public ProjectTests()
        {
            GlobalFieldsManager.GetInstance.m_banks.Clear();
            Globals.GLOBAL_FILE_EXCLUSIONS = new FileExclusions();
            BuildManager.SetBuildType(BuildManager.BuildType.DEBUG);
        }

        /// <summary>
        /// Sets only what the tested methods read: the title for output folders and messages, an
        /// exclusion list, and a root node whose Tag is the project for image updates. No tools
        /// project or watcher is set.
        /// </summary>
        private static Project newProject(string title)
        {
            Project project = new Project();
            project.m_title = title;
            project.m_fileExclusions = new FileExclusions();
            project.m_rootNode = new contentTreeNode { Tag = project };
            return project;
        }

        private static FileExclusion exclusion(string path, BuildManager.BuildType buildType, BuildManager.BuildPlatform platforms)
        {
            return new FileExclusion { m_path = path, m_buildType = buildType, m_platforms = platforms };
        }

        private static List<contentTreeNode> nodes(params string[] paths)
        {
            return paths.Select(path => new contentTreeNode { FullFilePath = path }).ToList();
        }

        /// <summary>
        /// Console.Out is restored in finally even when the action throws, so later tests still
        /// write to the real console.
        /// </summary>
        private static string captureOutput(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void PlatformPaths()
        {
            // contractFilePath swaps the platform folder for %PLATFORM%; isPlatformPath accepts
            // backslashes and mixed case but rejects a common folder.
            string path = "x:/dlc/ps3/data/file.rpf";
            BuildManager.contractFilePath(ref path);
            Assert.Equal("x:/dlc/%PLATFORM%/data/file.rpf", path);
            Assert.True(BuildManager.isPlatformPath("X:\\DLC\\XboxOne\\file.rpf"));
            Assert.False(BuildManager.isPlatformPath("x:/dlc/common/file.rpf"));
        }

        [Fact]
        public void BuildInclusions()
        {
            // Adding PS3 then XboxOne leaves PS4 unset, and the list comes back in enum order.
            int mask = 0;
            BuildManager.addBuildInclusion(ref mask, (int)Platform.PS3);
            BuildManager.addBuildInclusion(ref mask, (int)Platform.XboxOne);
            Assert.True(BuildManager.isIncludedInBuild(mask, (int)Platform.PS3));
            Assert.False(BuildManager.isIncludedInBuild(mask, (int)Platform.PS4));
            Assert.Equal(new List<Platform> { Platform.PS3, Platform.XboxOne }, BuildManager.getIncludedPlatforms(mask));
        }

        [Fact]
        public void PlatformNamesAndBuilders()
        {
            Assert.Equal("xbox360", BuildManager.GetDirectoryPlatformName(Platform.Xbox360));
            Assert.Equal("orbis", BuildManager.GetRbsPlatformName(Platform.PS4));
            // Win32 maps to the older builder, Win64 to the NG one, and Independent has none,
            // giving "".
            Assert.Equal(Globals.RAGE_BUILDER_PATH, BuildManager.getRageBuilderPath(Platform.Win32));
            Assert.Equal(Globals.RAGE_BUILDER_PATH_NG, BuildManager.getRageBuilderPath(Platform.Win64));
            Assert.Equal("", BuildManager.getRageBuilderPath(Platform.Independent));
        }

        [Fact]
        public void BuildTypeDecidesWhichExclusionsCull()
        {
            Project project = newProject("pack");
            // The exclusion applies only to RELEASE, so under DEBUG the file stays.
            project.m_fileExclusions.m_exclusions.Add(exclusion("x:\\dev\\debug", BuildManager.BuildType.RELEASE, BuildManager.BuildPlatform.ps3));
            List<contentTreeNode> files = nodes("x:\\dev\\debug\\a.rpf");

            project.cullExcludedNodes(ref files, Platform.PS3);
            Assert.Single(files);

            // Culling reads the build type on each call, so the same list is emptied once RELEASE
            // is set.
            BuildManager.SetBuildType(BuildManager.BuildType.RELEASE);
            Assert.Equal(BuildManager.BuildType.RELEASE, BuildManager.GetBuildType());
            project.cullExcludedNodes(ref files, Platform.PS3);
            Assert.Empty(files);
        }

        [Fact]
        public void ProjectFileIsReadAndWritten()
        {
            // The bank must exist or preSerialise would blank GlobalBank and the round trip at 611
            // would fail.
            GlobalFieldsManager.GetInstance.m_banks["bank"] = new GlobalFields();
            XmlSerializer serializer = new XmlSerializer(typeof(Project));
            Project project = (Project)serializer.Deserialize(new StringReader(
                "<Project><PreBuildPath>pre.bat</PreBuildPath><PS3><USContentIDThird>DLC1</USContentIDThird></PS3>" +
                "<PC><RpfDivisionThreshold>1000</RpfDivisionThreshold></PC><GlobalBank>bank</GlobalBank></Project>"));
            Assert.Equal("DLC1", project.m_ps3Data.m_UScontentIDThird);
            Assert.Equal(1000, project.m_pcData.m_rpfDivisionThreshold);
            // The XML has no PS4 element, so its threshold keeps the field default.
            Assert.Equal(Globals.MAX_SIZE_PER_RPF, project.m_ps4Data.m_rpfDivisionThreshold);

            // The watcher starts with events on so the test can see preSerialise switch them off
            // and postSerialise switch them back on.
            using (project.m_projectWatcher = new FileSystemWatcher(Path.GetTempPath()) { EnableRaisingEvents = true })
            {
                StringWriter written = new StringWriter();
                project.preSerialise();
                Assert.False(project.m_projectWatcher.EnableRaisingEvents);
                serializer.Serialize(written, project);
                project.postSerialise();
                Assert.True(project.m_projectWatcher.EnableRaisingEvents);

                Project reread = (Project)serializer.Deserialize(new StringReader(written.ToString()));
                Assert.Equal("pre.bat", reread.m_preBuildPath);
                Assert.Equal("bank", reread.m_globalBankName);
                Assert.Equal("DLC1", reread.m_ps3Data.m_UScontentIDThird);
            }
        }

        [Fact]
        public void PreSerialiseRemovesAnOrphanedBank()
        {
            Project project = newProject("pack");
            // The constructor cleared the banks, so "gone" names none; preSerialise blanks the
            // name and writes an ERROR that names it.
            project.m_globalBankName = "gone";
            // A watcher with no path is enough for preSerialise to switch.
            project.m_projectWatcher = new FileSystemWatcher();

            string output = captureOutput(project.preSerialise);

            Assert.Equal("", project.m_globalBankName);
            Assert.Contains("ERROR", output);
            Assert.Contains("gone", output);
        }

        [Fact]
        public void LogStream()
        {
            string path = Path.GetTempFileName();
            // Old content in the file lets the final assert show that openLogStream starts the
            // file afresh.
            File.WriteAllText(path, "previous build");
            Project project = newProject("pack");

            project.openLogStream(path);
            project.m_logStream.WriteLine("built");
            project.closeLogStream();

            // closeLogStream also clears the field.
            Assert.Null(project.m_logStream);
            Assert.Equal("built" + Environment.NewLine, File.ReadAllText(path));
        }

        [Fact]
        public void IncludingAProjectIncludesItsDependencies()
        {
            Project main = newProject("main");
            Project dlc = newProject("dlc");
            main.addDependency(dlc);
            dlc.setDependent(main);
            // Switching off updates the root node's image to 1 at once.
            dlc.setIsInBuild(false);
            Assert.Equal(1, dlc.m_rootNode.ImageIndex);

            // Switching the primary on switches its dependency on and redraws that image to 0.
            main.setIsInBuild(true);

            Assert.True(dlc.getIsInBuild());
            Assert.Equal(0, dlc.m_rootNode.ImageIndex);
            Assert.Equal(0, dlc.m_rootNode.SelectedImageIndex);
        }

        [Fact]
        public void InBuildSpreadsOnlyAsTheRulesSay()
        {
            Project main = newProject("main");
            Project dlc = newProject("dlc");
            main.addDependency(dlc);
            dlc.setDependent(main);

            // Switching a primary project off leaves its dependencies
            main.setIsInBuild(false);
            // newProject never sets the flag, so this relies on a new project starting in the
            // build.
            Assert.True(dlc.getIsInBuild());

            // Switching a dependency off switches its primary off, switching it on does not
            main.setIsInBuild(true);
            dlc.setIsInBuild(false);
            Assert.False(main.getIsInBuild());
            Assert.Equal(1, main.m_rootNode.ImageIndex);
            dlc.setIsInBuild(true);
            Assert.False(main.getIsInBuild());
        }

        [Fact]
        public void SecondDependentIsReportedAndIgnored()
        {
            // Only dlc gets a dependent; first needs no link back for the check.
            Project first = newProject("first");
            Project dlc = newProject("dlc");
            dlc.setDependent(first);

            string output = captureOutput(() => dlc.setDependent(newProject("second")));

            // The second dependent is refused: the first stays, and the error names both titles,
            // current then new.
            Assert.Same(first, dlc.m_dependentProj);
            Assert.Contains("ERROR", output);
            Assert.Contains("first vs second", output);
        }

        [Fact]
        public void ContentIDsFromTheGlobalBank()
        {
            // Only some parts are filled; the PS3 JPN second part is one character shorter than
            // the US one.
            GlobalFieldsManager.GetInstance.m_banks["bank"] = new GlobalFields
            {
                m_titleID = "545407F2",
                m_UScontentIDFirst = "UP1004", m_UScontentIDSecond = "BLUS12345",
                m_JPNcontentIDFirst = "JP1004", m_JPNcontentIDSecond = "BLJM1234",
                m_PS4EUcontentIDFirst = "EP1004", m_PS4EUcontentIDSecond = "CUSA00411"
            };
            Project project = newProject("pack");
            project.m_globalBankName = "bank";
            project.m_xboxData.m_offeringID = "0001";
            project.m_ps3Data.m_UScontentIDThird = "DLCPACK000000001";
            project.m_ps3Data.m_JPNcontentIDThird = "DLCPACK000000001";
            project.m_ps4Data.m_EUcontentIDThird = "DLCPACK000000002";

            // The Xbox ID is built from the title ID and the offering ID, and is "" for any other
            // platform.
            Assert.Equal("545407F200001", project.getXboxContentID(Platform.Xbox360));
            Assert.Equal("", project.getXboxContentID(Platform.PS3));
            // 6 + 1 + 9 + 4 + 16 characters make 36, PS3_CID_FMT_LENGTH, so the US build is valid.
            Assert.Equal("UP1004-BLUS12345_00-DLCPACK000000001", project.getUSContentID(Platform.PS3));
            Assert.True(project.getUSBuildValid(Platform.PS3));
            // PS4 uses the PS4 bank parts and m_ps4Data's third part; this also comes to 36
            // characters.
            Assert.Equal("EP1004-CUSA00411_00-DLCPACK000000002", project.getEUContentID(Platform.PS4));
            Assert.True(project.getEUBuildValid(Platform.PS4));
            Assert.Equal("JP1004-BLJM1234_00-DLCPACK000000001", project.getJPNContentID(Platform.PS3));
            // "BLJM1234" has 8 characters, so the ID is 35 long and invalid.
            Assert.False(project.getJPNBuildValid(Platform.PS3));
            Assert.Equal("", project.getUSContentID(Platform.Xbox360));
        }

        [Fact]
        public void ProjectWithNoBankHasNoValidBuild()
        {
            Project project = newProject("pack");
            project.m_ps3Data.m_UScontentIDThird = "DLCPACK000000001";

            // No bank is named, so the bank manager returns empty fields and only the separators
            // and third part remain: 21 characters, invalid.
            Assert.Equal("-_00-DLCPACK000000001", project.getUSContentID(Platform.PS3));
            Assert.False(project.getUSBuildValid(Platform.PS3));
            Assert.False(project.getEUBuildValid(Platform.PS4));
            Assert.False(project.getJPNBuildValid(Platform.PS3));
        }

        [Fact]
        public void BranchesAndTheirRootNodes()
        {
            ConfigBranch dev = new ConfigBranch { Build = "x:\\gta\\build\\dev" };
            ConfigBranch ng = new ConfigBranch { Build = "x:\\gta\\build\\dev_ng" };
            ConfigBranch release = new ConfigBranch { Build = "x:\\gta\\build\\release" };
            dev.Targets[Platform.PS3] = dev.Targets[Platform.Win64] = null;
            ng.Targets[Platform.PS4] = ng.Targets[Platform.Win64] = null;
            // The release branch targets XboxOne but never gets a root node below.
            release.Targets[Platform.XboxOne] = null;
            ConfigProject tools = new ConfigProject();
            tools.Branches["dev"] = dev;
            tools.Branches["release"] = release;
            tools.Branches["dev_ng"] = ng;
            Project project = newProject("pack");
            project.m_toolsProject = tools;
            contentTreeNode devNode = new contentTreeNode { FullFilePath = dev.Build };
            contentTreeNode ngNode = new contentTreeNode { FullFilePath = ng.Build };
            project.m_rootNode.Nodes.Add(devNode);
            project.m_rootNode.Nodes.Add(ngNode);

            // Branches without a root node drop out; dev and ng come back in insertion order.
            Assert.Equal(new IBranch[] { dev, ng }, project.getValidBranches());
            Assert.Same(ng, project.getBranchForPlatform(Platform.PS4));
            // Only release targets XboxOne, and it has no node, so the result is null.
            Assert.Null(project.getBranchForPlatform(Platform.XboxOne));
            Assert.Same(devNode, project.getBranchRootNode(dev));
            Assert.Null(project.getBranchRootNode(release));
            Assert.Same(devNode, project.getBranchRootNode(Platform.PS3));
            // Win64 sits in both dev and ng; the test expects the ng node.
            Assert.Same(ngNode, project.getBranchRootNode(Platform.Win64));
        }

        [Fact]
        public void RpfDivisionThresholds()
        {
            Project project = newProject("pack");
            project.m_pcData.m_rpfDivisionThreshold = 100;
            project.m_ps4Data.m_rpfDivisionThreshold = 200;
            project.m_xboneData.m_rpfDivisionThreshold = 300;

            Assert.Equal(100, project.getRpfDivisionThreshold(Platform.Win32));
            Assert.Equal(200, project.getRpfDivisionThreshold(Platform.PS4));
            Assert.Equal(300, project.getRpfDivisionThreshold(Platform.XboxOne));
            // PS3 data has no threshold field, so it gets MAX_SIZE_PER_RPF.
            Assert.Equal(Globals.MAX_SIZE_PER_RPF, project.getRpfDivisionThreshold(Platform.PS3));
        }

        [Fact]
        public void OutputDirectory()
        {
            Globals.OUTPUT_DIRECTORY = "x:\\out";
            Assert.Equal("x:\\out\\pack1", newProject("pack1").OutputDirectory);
        }

        [Fact]
        public void GlobalThenProjectExclusions()
        {
            // The global exclusion covers every build type on ps3 and xbox360; the project one
            // covers DEBUG on all platforms.
            Globals.GLOBAL_FILE_EXCLUSIONS.m_exclusions.Add(exclusion("x:\\dev\\audio", BuildManager.BuildType.ALL, BuildManager.BuildPlatform.ps3 | BuildManager.BuildPlatform.xbox360));
            Project project = newProject("pack");
            project.m_fileExclusions.m_exclusions.Add(exclusion("x:\\dev\\levels", BuildManager.BuildType.DEBUG, ALL_PLATFORMS));
            List<contentTreeNode> files = nodes("X:\\DEV\\AUDIO\\a.rpf", "x:\\dev\\levels\\b.rpf", "x:\\dev\\other\\c.rpf");

            project.cullExcludedNodes(ref files, Platform.PS3);

            // Under DEBUG on PS3 the upper-case audio path is culled by case-insensitive match,
            // levels by the project exclusion, and only other remains.
            Assert.Equal(new[] { "x:\\dev\\other\\c.rpf" }, files.Select(node => node.FullFilePath));
            // isExcluded ignores platforms, so only the build type decides: audio matches under
            // RELEASE through ALL, levels does not.
            Assert.True(project.isExcluded("x:\\dev\\audio\\a.rpf", BuildManager.BuildType.RELEASE));
            Assert.False(project.isExcluded("x:\\dev\\levels\\b.rpf", BuildManager.BuildType.RELEASE));
            Assert.True(project.isFullyExcluded("x:\\dev\\levels\\b.rpf", BuildManager.BuildType.DEBUG));
            // Audio is flagged for only two platforms, so it is not fully excluded.
            Assert.False(project.isFullyExcluded("x:\\dev\\audio\\a.rpf", BuildManager.BuildType.DEBUG));
        }

        [Fact]
        public void CullUsesThePlatformsFlag()
        {
            Project project = newProject("pack");
            project.m_fileExclusions.m_exclusions.Add(exclusion("x:\\dev\\audio", BuildManager.BuildType.ALL, BuildManager.BuildPlatform.ps3));
            // Win32's directory name parses to no flag, so culling falls back to NONE; this
            // exclusion is the one flagged NONE.
            project.m_fileExclusions.m_exclusions.Add(exclusion("x:\\dev\\pc", BuildManager.BuildType.ALL, BuildManager.BuildPlatform.NONE));
            List<contentTreeNode> ps4Files = nodes("x:\\dev\\audio\\a.rpf", "x:\\dev\\pc\\b.rpf");
            List<contentTreeNode> pcFiles = nodes("x:\\dev\\audio\\a.rpf", "x:\\dev\\pc\\b.rpf");

            project.cullExcludedNodes(ref ps4Files, Platform.PS4);
            project.cullExcludedNodes(ref pcFiles, Platform.Win32);

            // PS4's flag is in neither exclusion, so both files stay.
            Assert.Equal(2, ps4Files.Count);
            Assert.Equal(new[] { "x:\\dev\\audio\\a.rpf" }, pcFiles.Select(node => node.FullFilePath));
        }
    }
}

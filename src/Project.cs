using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using RSG.Base.Configuration;
using RSG.Platform;
using ContentStar;

namespace contentStar
{
    /// <summary>
    /// This class contains all the information related to the project that will be built.
    /// Namely, it's title, drive path, if the project should be processed, and per platform information.
    /// </summary>
    [Serializable()]
    [XmlRoot("Project")]
    public class Project
    {
        /// <summary>
        /// Not serialised; the tool sets it, and OutputDirectory appends it as the last folder of
        /// the output path.
        /// </summary>
        [XmlIgnore()]
        public string m_title; // project title

        [XmlIgnore()]
        public string m_fullPath; // project full path as in the xml file

        [XmlElement("PreBuildPath")]
        public string m_preBuildPath; // path to pre-build script. Blank if not given

        [XmlElement("PostBuildPath")]
        public string m_postBuildPath; // path to post-build script. Blank if not given

        [XmlIgnore()]
        public bool m_isInBuild; // toggle to process or not on build

        [XmlElement("PS3")]
        public Ps3Data m_ps3Data; // Per platform data

        [XmlElement("PS4")]
        public Ps4Data m_ps4Data;

        [XmlElement("XBOX")]
        public XboxData m_xboxData;

        [XmlElement("PC")]
        public PCData m_pcData;

        [XmlElement("XBOXONE")]
        public CXboxOneData m_xboneData;

        [XmlElement("GlobalBank")]
        public string m_globalBankName; // blank if not used

        [XmlIgnore()] // ignore this member for serialisation, contentStarUI has the root node for serialisation
        public contentTreeNode m_rootNode; // root node to display

        [XmlIgnore()] // ignore this member for serialisation, different project per machine
        public StreamWriter m_logStream; // stream to log information into. Handle for editing

        [XmlIgnore()] // ignore this member for serialisation, can't set this in XML file, use UI
        public FileSystemWatcher m_projectWatcher; // watcher for project file

        [XmlIgnore()] // ignore this member for serialisation, user can't edit this
        public int m_channelId; // Play4 channel gleamed from tools

        [XmlIgnore()] // this is retrieved from RSGTOOLS! Do not touch
        public IProject m_toolsProject; // P4 mapped project from config file, not serialised

        [XmlIgnore()] // retrieved from rage_flagfile xdk210. Only applies to Xbox
        public bool m_compatPack;

        [XmlIgnore()] // Keep this list of setups to merge, stored one per "\", so indexing is simpler - you know how to get the branch, which will typically be index 1
        public List<string> m_setupsToMerge;

        [XmlIgnore()]
        public List<string> m_contentsToMerge; // This list is from merge_content_directories.lst (not mandatory to be set)
 
        [XmlIgnore()]
        public List<Project> m_dependencies; // Derived from above string lists

        [XmlIgnore()]
        public Project m_dependentProj; // If this project is a dependency for another Project, this will point to that one

        [XmlIgnore()] // don't serialise this flag, store it for re-loading of entire project list when branch changes
        public bool m_nodesInitialised; // All nodes have been hooked up

        [XmlIgnore()]
        public FileFilters m_fileFilters; // Private to project so different projects can have different filter sets
        [XmlIgnore()]
        public FileExclusions m_fileExclusions;

        [XmlIgnore()]
        public int m_subPackCount;

        /// <summary>
        /// Default constructor
        /// </summary>
        public Project()
        {
            // The XmlSerializer also runs this constructor, so every field marked XmlIgnore keeps
            // the default set here after loading.
            m_title = "";
            m_fullPath = "";
            m_isInBuild = true;

            m_ps3Data = new Ps3Data();
            m_ps4Data = new Ps4Data();
            m_xboxData = new XboxData();
            m_pcData = new PCData();
            m_xboneData = new CXboxOneData();

            m_rootNode = null;
            m_preBuildPath = "";
            m_postBuildPath = "";

            m_logStream = null;
            m_projectWatcher = null;

            m_globalBankName = "";

            // -1 means no channel has been taken from the tools config yet.
            m_channelId = -1;

            m_toolsProject = null;

            m_compatPack = false;

            m_setupsToMerge = new List<string>();
            m_contentsToMerge = new List<string>();

            m_dependencies = new List<Project>();
            m_dependentProj = null;

            m_nodesInitialised = false;

            // Both stay null until the owner assigns them, and the cull and exclusion methods
            // below need both to be set first.
            m_fileFilters = null;
            m_fileExclusions = null;

            m_subPackCount = 0;
        }

        /// <summary>
        /// Opens the log file stream for writing
        /// </summary>
        /// <param name="path">Path to log file</param>
        public void openLogStream(string path)
        {
            // StreamWriter with a path replaces any existing file, so each build starts a new log.
            m_logStream = new StreamWriter(path);
        }

        /// <summary>
        /// Closes the log file for writing. This must be opened to close
        /// </summary>
        public void closeLogStream()
        {
            // The stream must have been opened first. Clearing the field afterwards means a second
            // close without a reopen hits a null reference.
            m_logStream.Close();
            m_logStream = null;
        }

        /// <summary>
        /// Add a dependency to this list
        /// </summary>
        /// <param name="depProject">Project to add</param>
        public void addDependency(Project depProject)
        {
            m_dependencies.Add(depProject);
        }

        /// <summary>
        /// Link a given project to this project
        /// </summary>
        /// <param name="dependentProj">Project we depend on</param>
        public void setDependent(Project dependentProj)
        {
            // A project links to only one dependent. Later calls keep the first link and only
            // report an error.
            if (m_dependentProj == null)
            {
                m_dependentProj = dependentProj;
            }
            else
            {
                OutputWindow.appendOutput("Project already has a dependent! " + m_dependentProj.m_title + " vs " + dependentProj.m_title, OutputWindow.MessageType.ERROR, true);
            }
        }

        /// <summary>
        /// Called prior to serialisation, cleanup data and disable file watching.
        /// </summary>
        public void preSerialise()
        {
            // Turned off so writing the project file does not fire this project's own change
            // events. m_projectWatcher must be set before saving.
            m_projectWatcher.EnableRaisingEvents = false;

            // An empty bank name means no bank is used and is kept. A named bank that no longer
            // exists is cleared so the saved file does not point at it.
            if ( m_globalBankName.Length > 0 && !GlobalFieldsManager.GetInstance.globalFieldBankExists(m_globalBankName))
            {
                OutputWindow.appendOutput("Project has orphaned global bank! Removing " + m_globalBankName, OutputWindow.MessageType.ERROR, true);
                m_globalBankName = "";
            }
        }

        /// <summary>
        /// Reenable watcher
        /// </summary>
        public void postSerialise()
        {
            // Must pair with preSerialise, or the watcher stays off after a save.
            m_projectWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Sets the is included value on this project based on the given value, and applies it to its root node.
        /// </summary>
        /// <param name="value">Value to store</param>
        public void setIsInBuild(bool value)
        {
            // Set on self
            setIsInBuildValue(value);

            // if we are a dependent and being excluded, then we need to exclude our dependent projects as well. 
            // If we are being included, then do not affect our dependent projects state
            // if we are a primary node and are being included, then we need to include all dependent projects. If we are being excluded, this has no affect
            if ( m_dependentProj == null )
            {
                // A primary project that is switched on turns on all its dependencies. Switching
                // it off leaves them as they are.
                if ( value )
                {
                    foreach (Project curProj in m_dependencies)
                    {
                        // Calls setIsInBuildValue rather than setIsInBuild, so the change does not
                        // spread further from each dependency.
                        curProj.setIsInBuildValue(value);
                    }
                }
            }
            else
            {
                // A dependency that is switched off also switches off the project it belongs to.
                // Switching it on leaves that project unchanged.
                if ( !value )
                {
                    m_dependentProj.setIsInBuildValue(value);
                }
            }
        }

        /// <summary>
        /// Sets the value of the is in build flag so that we only do the update when something needs recalculating, or when we initially include a project.
        /// </summary>
        /// <param name="value"></param>
        private void setIsInBuildValue(bool value)
        {
            // The tree image is only redrawn when the flag really changes, so setting the same
            // value twice does nothing.
            if (m_isInBuild != value)
            {
                m_isInBuild = value;
                Program.decipherNodeImage(m_rootNode);
            }
        }
        /// <summary>
        /// Gets the is included flag for this project
        /// </summary>
        /// <returns>Boolean specifying if project is on or off</returns>
        public bool getIsInBuild()
        {
            return m_isInBuild;
        }

        /// <summary>
        /// Concatenate the title ID of the global bank, and the xbox data offering ID. Only applies to Xbox360 platform.
        /// </summary>
        /// <param name="target">Platform we want to build on</param>
        /// <returns>Xbox title ID</returns>
        public string getXboxContentID(RSG.Platform.Platform target)
        {
            if ( target == RSG.Platform.Platform.Xbox360 )
            {
                // The result is bank title ID, then a literal "0", then the offering ID. For
                // example, title "AB12" and offering "345" give "AB120345".
                return GlobalFieldsManager.GetInstance.getGlobalFieldsFromBank(m_globalBankName).m_titleID + "0" + m_xboxData.m_offeringID;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Given a target platform, retrieve this projects content branch object
        /// </summary>
        /// <param name="targetPlatform">Platform to retrieve branch object for</param>
        /// <returns>Branch object</returns>
        public IBranch getBranchForPlatform(RSG.Platform.Platform targetPlatform)
        {
            // Returns the first dev branch, in dictionary order, whose targets include the
            // platform. Returns null when no branch matches or there is no tools project.
            List<IBranch> validBranches = getValidBranches();

            foreach (IBranch branch in validBranches)
            {
                if (branch.Targets.ContainsKey(targetPlatform))
                {
                    return branch;
                }
            }

            // No branch object defines this platform!
            return null;
        }

        /// <summary>
        /// Finds the root node in our list of nodes that is associated with the given branch
        /// </summary>
        /// <param name="targetBranch">Node to retrieve root node for</param>
        /// <returns>Root node associated given branch or null if not found</returns>
        public contentTreeNode getBranchRootNode(IBranch targetBranch)
        {
            List<IBranch> validBranches = getValidBranches();

            foreach ( IBranch curBranch in validBranches )
            {
                // Branches are compared by reference, so the caller must pass an object from
                // m_toolsProject.Branches.
                if ( curBranch == targetBranch )
                {
                    foreach (contentTreeNode curRootNode in m_rootNode.Nodes)
                    {
                        // The branch build path must equal the root node's FullFilePath exactly,
                        // including case.
                        if ( string.Compare( curBranch.Build, curRootNode.FullFilePath ) == 0 )
                        {
                            return curRootNode;
                        }
                    }
                }
            }

            return null; // We have not mapped the given branch to a tree node
        }

        /// <summary>
        /// Finds the root node in our list of nodes that is associated with the given platform
        /// </summary>
        /// <param name="targetPlatform">Node to retrieve root node for</param>
        /// <returns>Root node associated given branch</returns>
        public contentTreeNode getBranchRootNode(RSG.Platform.Platform targetPlatform)
        {
            List<IBranch> validBranches = getValidBranches();

            foreach (IBranch curBranch in validBranches)
            {
                if (curBranch.Targets.ContainsKey(targetPlatform))
                {
                    foreach (contentTreeNode curRootNode in m_rootNode.Nodes)
                    {
                        // Win64 may be targeted by more than one dev branch, so only the dev_ng
                        // build branch is accepted for it.
                        if ( targetPlatform == RSG.Platform.Platform.Win64 ) // Special case for PC, we just want the dev branch
                        {
                            if ( curBranch.Build.Contains( "\\build\\dev_ng" ) )
                            {
                                if (string.Compare(curBranch.Build, curRootNode.FullFilePath) == 0)
                                {
                                    return curRootNode;
                                }
                            }
                        }
                        else
                        {
                            if (string.Compare(curBranch.Build, curRootNode.FullFilePath) == 0)
                            {
                                return curRootNode;
                            }
                        }
                    }
                }
            }

            return null; // We have not mapped the given branch to a tree node
        }

        /// <summary>
        /// Returns a list of branch objects that define valid root nodes in this project. These branches are the dev branches in the config xml file
        /// </summary>
        /// <returns>List of branch objects describing the dev branches in config</returns>
        public List<IBranch> getValidBranches()
        {
            List<IBranch> validBranches = new List<IBranch>();

            // With no tools project the list is empty, so every branch lookup above returns null.
            if ( m_toolsProject != null )
            {
                foreach (KeyValuePair<string, IBranch> curBranch in m_toolsProject.Branches)
                {
                    // "\\build\\dev" is also a prefix of "\\build\\dev_ng", so any build path
                    // containing either is accepted.
                    if (curBranch.Value.Build.Contains("\\build\\dev") || curBranch.Value.Build.Contains("\\build\\dev_ng"))
                    {
                        validBranches.Add(curBranch.Value);
                    }
                }
            }

            return validBranches;
        }

        /// <summary>
        /// Get the US content ID for the given platform.
        /// </summary>
        /// <param name="target">Platform to get content ID for</param>
        /// <returns>US Content ID</returns>
        public string getUSContentID(RSG.Platform.Platform target)
        {
            GlobalFieldsManager fieldManager = GlobalFieldsManager.GetInstance;

            if ( target == RSG.Platform.Platform.PS3 )
            {
                // Format is First-Second_00-Third. For example, "UP1004" + "BLUS12345" + "DLC1"
                // gives "UP1004-BLUS12345_00-DLC1".
                return fieldManager.getGlobalFieldsFromBank(m_globalBankName).m_UScontentIDFirst + "-" + fieldManager.getGlobalFieldsFromBank(m_globalBankName).m_UScontentIDSecond + "_00-" + m_ps3Data.m_UScontentIDThird;
            }
            else if ( target == RSG.Platform.Platform.PS4 )
            {
                return fieldManager.getGlobalFieldsFromBank(m_globalBankName).m_PS4UScontentIDFirst + "-" + fieldManager.getGlobalFieldsFromBank(m_globalBankName).m_PS4UScontentIDSecond + "_00-" + m_ps4Data.m_UScontentIDThird;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the max RPF size bafore dividng for the current platform
        /// </summary>
        /// <param name="target">Platform to get RPF division size for</param>
        /// <returns>Max divison size of this platform</returns>
        public long getRpfDivisionThreshold(RSG.Platform.Platform target)
        {
            // Win32 and Win64 share the PC threshold. PS3, Xbox360 and any other platform fall
            // back to the global per-RPF maximum.
            switch ( target )
            {
                case RSG.Platform.Platform.Win32:
                case RSG.Platform.Platform.Win64:
                    {
                        return m_pcData.m_rpfDivisionThreshold;
                    }
                case RSG.Platform.Platform.PS4:
                    {
                        return m_ps4Data.m_rpfDivisionThreshold;
                    }
                case RSG.Platform.Platform.XboxOne:
                    {
                        return m_xboneData.m_rpfDivisionThreshold;
                    }
                default:
                    {
                        return Globals.MAX_SIZE_PER_RPF;
                    }
            }
        }

        /// <summary>
        /// Get the EU content ID for the given platform.
        /// </summary>
        /// <param name="target">Platform to get content ID for</param>
        /// <returns>EU Content ID</returns>
        public string getEUContentID(RSG.Platform.Platform target)
        {
            GlobalFieldsManager fieldManager = GlobalFieldsManager.GetInstance;

            if (target == RSG.Platform.Platform.PS3)
            {
                // Same First-Second_00-Third layout as the US ID, using the EU bank fields and the
                // EU third part.
                return fieldManager.getGlobalFieldsFromBank(m_globalBankName).m_EUcontentIDFirst + "-" + fieldManager.getGlobalFieldsFromBank(m_globalBankName).m_EUcontentIDSecond + "_00-" + m_ps3Data.m_EUcontentIDThird;
            }
            else if (target == RSG.Platform.Platform.PS4)
            {
                return fieldManager.getGlobalFieldsFromBank(m_globalBankName).m_PS4EUcontentIDFirst + "-" + fieldManager.getGlobalFieldsFromBank(m_globalBankName).m_PS4EUcontentIDSecond + "_00-" + m_ps4Data.m_EUcontentIDThird;
            }

            return string.Empty;
        }

        /// <summary>
        /// Get the JPN content ID for the given platform.
        /// </summary>
        /// <param name="target">Platform to get content ID for</param>
        /// <returns>JPN Content ID</returns>
        public string getJPNContentID(RSG.Platform.Platform target)
        {
            GlobalFieldsManager fieldManager = GlobalFieldsManager.GetInstance;

            if (target == RSG.Platform.Platform.PS3)
            {
                // Same layout again, using the JPN bank fields and the JPN third part.
                return fieldManager.getGlobalFieldsFromBank(m_globalBankName).m_JPNcontentIDFirst + "-" + fieldManager.getGlobalFieldsFromBank(m_globalBankName).m_JPNcontentIDSecond + "_00-" + m_ps3Data.m_JPNcontentIDThird;
            }
            else if (target == RSG.Platform.Platform.PS4)
            {
                return fieldManager.getGlobalFieldsFromBank(m_globalBankName).m_PS4JPNcontentIDFirst + "-" + fieldManager.getGlobalFieldsFromBank(m_globalBankName).m_PS4JPNcontentIDSecond + "_00-" + m_ps4Data.m_JPNcontentIDThird;
            }

            return string.Empty;
        }

        /// <summary>
        /// Determine if there are sufficent values in this project to indicate that we can create a US bootable executable for our platform. Not valid for anything but PS3 and PS4
        /// </summary>
        /// <param name="target">Platform to check</param>
        /// <returns></returns>
        public bool getUSBuildValid(RSG.Platform.Platform target)
        {
            // Validity depends only on length. An empty or short field shortens the joined ID and
            // fails the check, and PS4 IDs are measured against the same length constant as PS3.
            return ((target == RSG.Platform.Platform.PS3 || target == RSG.Platform.Platform.PS4) && getUSContentID(target).Length == Globals.PS3_CID_FMT_LENGTH);
        }

        /// <summary>
        /// Determine if there are sufficent values in this project to indicate that we can create a EU bootable executable for our platform. Not valid for anything but PS3 and PS4
        /// </summary>
        /// <param name="target">Platform to check</param>
        /// <returns></returns>
        public bool getEUBuildValid(RSG.Platform.Platform target)
        {
            return ((target == RSG.Platform.Platform.PS3 || target == RSG.Platform.Platform.PS4) && getEUContentID(target).Length == Globals.PS3_CID_FMT_LENGTH);
        }

        /// <summary>
        /// Determine if there are sufficent values in this project to indicate that we can create a JPN bootable executable for our platform. Not valid for anything but PS3 and PS4
        /// </summary>
        /// <param name="target">Platform to check</param>
        /// <returns></returns>
        public bool getJPNBuildValid(RSG.Platform.Platform target)
        {
            return ((target == RSG.Platform.Platform.PS3 || target == RSG.Platform.Platform.PS4) && getJPNContentID(target).Length == Globals.PS3_CID_FMT_LENGTH);
        }

        /// <summary>
        /// Concatenate the output directory with the title to get the location the project should be written to
        /// </summary>
        [XmlIgnore()] // don't serialise
        public string OutputDirectory
        {
            get
            {
                // Example: with output directory "X:\out" and title "pack1" this gives
                // "X:\out\pack1".
                return Globals.OUTPUT_DIRECTORY + "\\" + m_title;
            }
        }

        /// <summary>
        /// Cull any nodes in the given list that are excluded either by global excludes or local excludes
        /// </summary>
        /// <param name="nodes">List of nodes to cull</param>
        /// <param name="currentPlatform">Platform we want to build on</param>
        public void cullExcludedNodes(ref List<contentTreeNode> nodes, RSG.Platform.Platform currentPlatform)
        {
            // Global exclusions are applied first, then this project's own. The list is filtered
            // in place.
            Globals.GLOBAL_FILE_EXCLUSIONS.CullExcludedNodes(ref nodes, currentPlatform);
            m_fileExclusions.CullExcludedNodes(ref nodes, currentPlatform);
        }

        public bool isExcluded(string filePath, BuildManager.BuildType buildType)
        {
            // The global check short-circuits, so project exclusions are only consulted when the
            // global set does not match.
            return Globals.GLOBAL_FILE_EXCLUSIONS.IsExcluded(filePath, buildType) || m_fileExclusions.IsExcluded(filePath, buildType);
        }

        public bool isFullyExcluded(string filePath, BuildManager.BuildType buildType)
        {
            return Globals.GLOBAL_FILE_EXCLUSIONS.IsFullyExcluded(filePath, buildType) || m_fileExclusions.IsFullyExcluded(filePath, buildType);
        }
    }
}

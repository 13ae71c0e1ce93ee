namespace EvbeNia.DataManagement
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using EvbeNia.LGJSON;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Loading & Storing of Runtime Variables
    /// </summary>
    public partial class LgRuntimeVars : LgBaseClass
    {
        /// <summary>
        /// Creating this object claims the single static slot and then loads the tree from player
        /// prefs, so Branches must already hold every branch name registered through AddBranch
        /// before this runs.
        /// </summary>
        public LgRuntimeVars(string[] versionArray)
        {
            DebugAssert(OnlyInstance == null, "LgRuntimeVars is a singleton! Only one instance of it may exist!");
            OnlyInstance = this;
            dfsPath = new Stack<string>();
            bfsQueue = new Queue<JSONObject>();
            // Branches is static and may already be filled by AddBranch calls made before
            // construction; only create it when nothing was registered.
            if(Branches == null)
            {
                Branches = new Dictionary<string, JSONObject>();
            }
            VersionArray = versionArray;
            // Runs version updates and may save, so VersionArray has to be assigned first.
            ReLoadRuntimeTree();
        }

        private static LgRuntimeVars OnlyInstance;
        /// <summary>
        /// Shared by every instance and kept across a reset; keys are branch names, values are the
        /// live ARRAY nodes inside the current Root.
        /// </summary>
        private static Dictionary<string, JSONObject> Branches;
        /// <summary>
        /// The TOP JSON Object - this wraps ALL the data!
        /// </summary>
        private JSONObject Root;
        //**************************************
        private Stack<string> dfsPath;
        /// <summary>
        /// One queue and one set of search fields are shared by every search, so only one search
        /// may run at a time and a search must not start another.
        /// </summary>
        private Queue<JSONObject> bfsQueue;
        //  Shared Between BFSes..
        private string bfsName;
        private bool mustBeNameField;
        //**************************************
        private string[] VersionArray;

        /// <summary>
        /// Makes a tree with all the essential branches (the one's that the system needs to save) included.
        /// </summary>
        private void CreateTree()
        {
            Root = new JSONObject(JSONObject.Type.OBJECT);
            JSONObject RuntimeVars = Root.AddFieldAndReturn("RuntimeVars", new JSONObject(JSONObject.Type.OBJECT));

            // Keys are copied to a list first, because assigning to Branches[s] while enumerating
            // the dictionary's key collection would invalidate the enumerator.
            List<string> branches = new List<string>(Branches.Keys);
            foreach (string s in branches)
            {
                // Each registered branch is replaced with a fresh empty array, so references to
                // the old branch nodes no longer point into Root.
                Branches[s] = RuntimeVars.AddFieldAndReturn(s, new JSONObject(JSONObject.Type.ARRAY));
            }

            // A new tree is stamped with the last entry of VersionArray, so it needs no update
            // steps; an empty VersionArray throws here.
            Root.AddField("Version", VersionArray[VersionArray.Length - 1]);
            Root.AddField("LastMod", GetMillisecondsFromEpoch());
        }

        /// <summary>
        /// Loads the supplied JSON string into a JSONObject tree structure and adds any branches that are missing from it.
        /// </summary>
        private void LoadTree(string serializedTree)
        {
            // The whole saved string is parsed again, so every node from the previous Root is
            // dropped.
            Root = new JSONObject(serializedTree);
            JSONObject RuntimeVars = BFS_FindObjectWithName("RuntimeVars", Root);
            DebugAssert(RuntimeVars != null, "Could not find RuntimeVars inside a saved runtime string!");

            //  Add all the branches and update anything that's already there
            List<string> branches = new List<string>(Branches.Keys);
            foreach (string s in branches)
            {
                // The search is case-insensitive and breadth-first, so a field deeper in
                // RuntimeVars with the same name as a branch can be returned here instead of a
                // missing direct child.
                Branches[s] = BFS_FindObjectWithName(s, RuntimeVars);
                if (Branches[s] == null)
                {
                    Branches[s] = RuntimeVars.AddFieldAndReturn(s, new JSONObject(JSONObject.Type.ARRAY));
                }//  if it doesn't exist add it..
            }

            // Updates run only after every registered branch exists, so the update callbacks can
            // write to any branch.
            UpdateBranches();
        }

        /// <summary>
        /// Runs the version update callbacks from the saved version up to the current one.
        /// </summary>
        private void UpdateBranches()
        {

            JSONObject Version = BFS_FindObjectWithName("Version", Root);

            DebugAssert(Version != null, "Could not find 'Version' in the runtime tree!");

            string versionString = Version.str;

            // Stays -1 when the saved version is not in VersionArray; with the assert turned off,
            // the loop below would then read VersionArray[-1] and throw.
            int versionIndex = -1;
            for (int i = 0; i < VersionArray.Length; i++)
            {
                if (versionString == VersionArray[i])
                {
                    versionIndex = i;
                    break;
                }
            }

            DebugAssert(versionIndex >= 0, "Could not find our current version in the version array! Make sure v. "
                + versionString + " is valid and is in the version array!");

            // Each step moves the data by one version. For example, with ["1.0","1.1","2.0"] and a
            // save at "1.0", the callback runs for (1.0→1.1) and then (1.1→2.0), and the loop ends
            // with versionIndex at 2.
            for (; versionIndex < VersionArray.Length - 1; versionIndex++)
            {
                // Callbacks run before the stored version changes, so during them Version still
                // holds the saved value.
                LgCore.CorePersistentFsm.UpdateVarsCallback(VersionArray[versionIndex], VersionArray[versionIndex + 1]);
            }//  for each version...

            //  update version in branch...
            Version.str = VersionArray[versionIndex];
        }

        /// <summary>
        /// Destroys the RuntimeVars instance and all the JSON Objects it has created!
        /// </summary>
        public static void DestoryRuntimeVars()
        {
            // Root is kept but Branches is set to null, so any branch call before a new instance
            // is built will throw; AddBranch recreates the dictionary in that case.
            if (OnlyInstance != null)
            {
                OnlyInstance.dfsPath = null;
                OnlyInstance.bfsQueue = null;
            }
            Branches = null;
            OnlyInstance = null;
        }

        /// <summary>
        /// Serializes the entire state of the player's files.
        /// </summary>
        public static string SerializeRuntime()
        {
            DebugAssert(OnlyInstance != null, "LgRuntimeVars must be instantiated before attempting its static functions!");
            return OnlyInstance.Root.print();
        }

        /// <summary>
        /// Resets the runtime tree so that it has the essential branches but does not have anything else (it's empty otherwise).
        /// </summary>
        public static void ResetRuntimeTree()
        {
            DebugAssert(OnlyInstance != null, "LgRuntimeVars must be instantiated before attempting its static functions!");
            // The old pref is deleted before the tree is rebuilt; if an exception happens before
            // the save, the next launch starts with an empty tree.
            DeleteCurrentPrefs();
            OnlyInstance.CreateTree();
            SaveRuntimeTree();
        }//  ResetRuntimeTree

        /// <summary>
        /// Attempts to load the tree passed in through the serializedTree parameter.
        /// </summary>
        public static void LoadRuntimeTree(string serializedTree)
        {
            DebugAssert(OnlyInstance != null, "LgRuntimeVars must be instantiated before attempting its static functions!");
            // The previous save is deleted only once the new string has loaded, so a string that
            // fails to load leaves it in place.
            OnlyInstance.LoadTree(serializedTree);
            DeleteCurrentPrefs();
            SaveRuntimeTree();
        }//  Load Runtime Tree

        //  Simple helper function to remove current prefs
        private static void DeleteCurrentPrefs()
        {
            PlayerPrefs.DeleteKey(PREFNAME);
        }

        /// <summary>
        /// Loads the runtime tree from player prefs. Will load the default (that is - essential) tree if we
        /// haven't saved anything yet.
        /// </summary>
        public static void ReLoadRuntimeTree()
        {
            DebugAssert(OnlyInstance != null, "LgRuntimeVars must be instantiated before attempting its static functions!");
            string preferencesVars = PlayerPrefs.GetString(PREFNAME, string.Empty);

            // A missing key and a stored empty string are both treated as "nothing saved yet", and
            // a fresh tree is written back at once.
            if(preferencesVars == string.Empty)
            {
                OnlyInstance.CreateTree();
                SaveRuntimeTree();
            }
            else
            {
                // Loading an existing save does not write it back until the next save call, even
                // after version updates.
                OnlyInstance.LoadTree(preferencesVars);
            }
        }//  Re Load Runtime Tree

        /// <summary>
        /// The key is read from engine parameters on every access; the setter does nothing.
        /// </summary>
        private static string PREFNAME
        {
            get { return LgCore.EngineParams.runtimeVarsName; }
            set { }
        }

        private static string PREFNAME_BACKUP
        {
            get { return LgCore.EngineParams.runtimeVarsName + "_backup"; }
            set { }
        }

        private static string PREFNAME_BACKUP_TIMESTAMP
        {
            get { return LgCore.EngineParams.runtimeVarsName + "_backup_timestamp"; }
            set { }
        }

        /// <summary>
        /// Saves the runtime tree to PlayerPrefs
        /// </summary>
        public static void SaveRuntimeTree()
        {
            SaveRuntimeTreeExcludingBranches(LgCore.EngineParams.runtimeVarsIgnoreBranches);
        }

        /// <summary>
        /// Excluded branches are taken out of Root only for the length of the serialize call, so
        /// they are never saved but stay present in memory.
        /// </summary>
        private static void SaveRuntimeTreeExcludingBranches(string[] branchesToExclude)
        {
            //  If it doesn't exist already, back up the save...
            double nowInSeconds = GetSecondsFromEpoch();

            DebugAssert(OnlyInstance != null, "LgRuntimeVars must be instantiated before attempting its static functions!");
            //  We may never want some branches to be out on the next run -- checking
            if(branchesToExclude != null)
            {
                foreach (string b in branchesToExclude)
                {
                    RemoveBranchFromTree(b);
                }
            }//  if we have branches to exclude...
            string runtimeString = SerializeRuntime();
            int runtimeStringLength = runtimeString.Length;
            PlayerPrefs.SetString(PREFNAME, runtimeString);
            PlayerPrefs.Save(); 
            // Checks only the string length, as a cheap round-trip check that the value was
            // stored.
            DebugAssert(PlayerPrefs.GetString(PREFNAME).Length == runtimeStringLength, "Runtime didnt save correctly!");

            // With no backup timestamp yet, "0" makes lastSaveTime 0 in any culture, so the first
            // save always writes a backup.
            string backupSaveTime = PlayerPrefs.GetString(PREFNAME_BACKUP_TIMESTAMP, "0");
            double lastSaveTime = System.Convert.ToDouble(backupSaveTime);
            //  if it's been 5 mins since the last backup..
            if (lastSaveTime < nowInSeconds - 300)
            {
                PlayerPrefs.SetString(PREFNAME_BACKUP_TIMESTAMP, "" + nowInSeconds);
                PlayerPrefs.SetString(PREFNAME_BACKUP, runtimeString);
                PlayerPrefs.Save();
            }//  if last save was more than 5mins ago..


            //  Add the branches back again...
            if (branchesToExclude != null)
            {
                foreach (string b in branchesToExclude)
                {
                    // AddBranch sees the branch as registered but missing from Root, so it
                    // reattaches the node it already knew with its contents.
                    AddBranch(b);
                }
            }//  if we have branches to exclude...
        }//  SaveRuntimeTree

        /// <summary>
        /// Only the prefs are rewritten; the in-memory Root stays as it is until ReLoadRuntimeTree
        /// is called.
        /// </summary>
        public static void RestoreBackup()
        {
            double nowInSeconds = GetSecondsFromEpoch();

            // The current save is deleted even when no backup exists, which leaves no save at all
            // in that case.
            DeleteCurrentPrefs();
            string lastSaveTimeRaw = PlayerPrefs.GetString(PREFNAME_BACKUP, string.Empty);
            if(lastSaveTimeRaw.Length > 0)
            {
                PlayerPrefs.SetString(PREFNAME, lastSaveTimeRaw);
                // Restoring resets the backup timer, so the next save within five minutes will not
                // overwrite the backup.
                PlayerPrefs.SetString(PREFNAME_BACKUP_TIMESTAMP, "" + nowInSeconds);
            }
        }

        public static void PrintSaveTime()
        {
            double nowInSeconds = GetSecondsFromEpoch();
            string backupSaveTime = PlayerPrefs.GetString(PREFNAME_BACKUP_TIMESTAMP, string.Empty);
            if(backupSaveTime.Length > 0)
            {
                // Minutes are rounded up; for example, 61 seconds ago is shown as 2 minutes.
                double diffInSecs = Mathf.Ceil((float)((nowInSeconds - System.Convert.ToDouble(backupSaveTime)) / 60.0));
                DebugLog("PrintSaveTime() Backup was at [" + backupSaveTime + "=" + diffInSecs + "mins ago]", "LgRuntimeVars");
            }
            else
            {
                DebugLog("PrintSaveTime() No backup saved.", "LgRuntimeVars");
            }
        }//  PrintSaveTime

        /// <summary>
        /// Name-field search will search for the name field equal to the nameFieldValue, but
        /// Name-search will search for the entire possible object name (and will ignore Name fields completely)
        /// </summary>
        public enum BFSType { ID = 0, NAME }
        /// <summary>
        /// Removes every run of non-word characters. For example, "a-b c!" becomes "abc".
        /// </summary>
        public static string StripNonWordCharacters(string stringToStrip)
        {
            return Regex.Replace(stringToStrip, @"[\W]+", string.Empty);
        }

        /// <summary>
        /// Gets the current Lg version. This doesn't work unless the runtime vars have been loaded!
        /// </summary>
        /// <returns>A string containing the semantic version</returns>
        public static string GetCurrentVersion()
        {
            DebugAssert(OnlyInstance != null, "LgRuntimeVars must be instantiated before attempting its static functions!");
            JSONObject versionNode = OnlyInstance.BFS_FindObjectWithName("Version", OnlyInstance.Root);
            DebugAssert(versionNode != null, 
                "'Version' does not exist inside the runtime structure. Danger Will Robinson! Danger! This should intrisically exist in the structure!");
            return versionNode.str;
        }//  GetCurrentVersion

        /// <summary>
        /// Sets the version of the JSONObject to the passed parameter.
        /// </summary>
        /// <param name="version"></param>
        public static void UpdatedToVersion(string version)
        {
            DebugAssert(OnlyInstance != null, "LgRuntimeVars must be instantiated before attempting its static functions!");
            JSONObject versionNode = OnlyInstance.BFS_FindObjectWithName("Version", OnlyInstance.Root);
            DebugAssert(versionNode != null,
                "'Version' does not exist inside the runtime structure. Danger Will Robinson! Danger! This should intrisically exist in the structure!");
            versionNode.str = version;
        }//  UpdatedToVersion

        /// <summary>
        /// Gets the runtime LastMod variable from the root node.
        /// </summary>
        public static double GetLastModifcationTime()
        {
            DebugAssert(OnlyInstance != null, "LgRuntimeVars must be instantiated before attempting its static functions!");
            JSONObject lastModNode = OnlyInstance.BFS_FindObjectWithName("LastMod", OnlyInstance.Root);
            DebugAssert(lastModNode != null,
                "'Version' does not exist inside the runtime structure. Danger Will Robinson! Danger! This should intrisically exist in the structure!");
            return lastModNode.n;
        }

        /// <summary>
        /// When nothing is stored yet, the current in-memory tree serialized is used as the
        /// default.
        /// </summary>
        public static string ReadStringFromPlayerPrefs()
        {
            return PlayerPrefs.GetString(PREFNAME, SerializeRuntime());
        }

    }//  partial :: LgRuntimeVars
}//  EvbeNia.DataManagement

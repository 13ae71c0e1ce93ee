/*
 * Keeps per-install player state in a JSON hash stored in PlayerPrefs. DmInstanceData.Init decodes
 * the saved string into the static data node, callers change values through DmInstanceHash, and
 * Save encodes the node back under the same key. Init must run before anything touches data.
 * DmInstanceHash wraps the hash with typed properties, star totals and named boolean user flags;
 * the first unlock of a flag is tracked and can show a toast.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace EvbeNia.Brariren
{

	public class DmInstanceData : LgBaseClass 
	{
		private const string GAMEDATA_PREF = "DmInstanceData";

		public static DmInstanceHash data;

		public DmInstanceData()
		{

		}

		/// <summary>
		/// An empty or missing pref leaves jsonFile null, and the node is created from that null.
		/// </summary>
		public static void Init()
		{
			// Load player local data
			object jsonFile = null;
			string saveFile = PlayerPrefs.GetString(GAMEDATA_PREF);

			if ( saveFile.Length > 0 )
			{
				jsonFile = JSON.JsonDecode(saveFile);
			}

			// Set data
			data = LGJSONNODES.SimpleNode.Create<DmInstanceHash>(jsonFile, null, "root");

		}

		/// <summary>
		/// Writes whatever NeedToSave says; nothing is written while data is still null.
		/// </summary>
		public static void Save()
		{
			// Save player local data
			if (data != null)
			{
				string jsonString = JSON.JsonEncode(data.json);
				PlayerPrefs.SetString(GAMEDATA_PREF, jsonString);
			}
		}

        public static void SetActiveMusicFile(string name = "DefaultMusic")
        {
            // Throws NullReferenceException if Init has not run yet, since data is then null.
            data.ActiveMusicFile = name;
        }

	}

	public class DmInstanceHash : LGJSONNODES.HashNode
    {

		public DmInstanceHash()
		{

		}

		public bool NeedToSave
		{
			get { return TryGetValue<bool>("NeedToSave", false); }
			set { SetValue<bool>("NeedToSave", value); }
		}

		/// <summary>
		/// Total stars: the server-confirmed count plus stars earned locally and not yet reported.
		/// Writing either part sets NeedToSave.
		/// </summary>
		public int Stars
		{
			get { return StarsFromServer + StarsLocalUnreported; }
		}

		public int StarsFromServer
		{
			get { 
				return TryGetValue<int>("StarsFromServer", 0); 
			}

			set { 
				SetValue<int>("StarsFromServer",value);
				NeedToSave = true;
			}
		}

		public int StarsLocalUnreported
		{
			get { return TryGetValue<int>("StarsLocalUnreported", 0); }

			set { 
				SetValue<int>("StarsLocalUnreported", value);
				NeedToSave=true;
			}
		}

		public DateTime DateInstalled
		{
			// On a first read with no stored value, this records the current time as the install
			// date, so later reads return that same moment. The value is stored and parsed with
			// DateTime's default string format for the current culture.
			get
			{
				string dateString = TryGetValue<string>("DateInstalled", string.Empty);
				if(string.IsNullOrEmpty(dateString))
				{
					dateString = System.DateTime.Now.ToString();
					DateInstalled = System.DateTime.Parse(dateString);
				}
				return System.DateTime.Parse(dateString);
			}
			set
			{
				SetValue<string>("DateInstalled", value.ToString());
			}
		}

        public string ActiveMusicFile
        {
            get { return TryGetValue<string>("ActiveMusicFile", "DefaultMusic"); }
            set {  SetValue<string>("ActiveMusicFile", value); }
        }

		public int NumberOfLaunches
		{
			get 
			{
				return TryGetValue<int>("NumberOfLaunches", 0);
			}
			set 
			{
				SetValue<int>("NumberOfLaunches", value);
			}
		}

		/// <summary>
		/// Stored under the key TotalCoinsEarned, and the property below under TotalCoinsPurchased,
		/// so those key names must stay the same wherever this data is read or written.
		/// </summary>
		public int TotalCreditsEarned
		{
			get 
			{
				return TryGetValue<int>("TotalCoinsEarned", 0);
			}
			set 
			{
				SetValue<int>("TotalCoinsEarned", value);
			}
		}

		public int TotalCreditsPurchased
		{
			get 
			{
				return TryGetValue<int>("TotalCoinsPurchased", 0);
			}
			set 
			{
				SetValue<int>("TotalCoinsPurchased", value);
			}
		}

		public bool FirstTimeCollection
		{
			get { return TryGetValue<bool>("FirstTimeCollection", true); }
			set
			{
				SetValue<bool>("FirstTimeCollection", value);
			}
		}

		public bool HasLoadedFilesOnce
		{
			get { return TryGetValue<bool>("HasLoadedFilesOnce", false); }
			set { SetValue<bool>("HasLoadedFilesOnce", value); }
		}

		public bool ShowInstructionPopup
		{
			get { return TryGetValue<bool>("ShowInstructionPopup", true); }
			set { SetValue<bool>("ShowInstructionPopup", value); }
		}

		public bool GetUserFlag(string flag)
		{
			bool retVal = false;
			retVal = TryGetValue<bool>(flag, false);
			LgBaseClass.DebugLogWarning("GetUserFlag : " + flag + " retVal : " + retVal);

			return retVal;
		}

		/// <summary>
		/// Only a flag that is not yet true triggers the flag-data lookup, the FlagUnlockedEvent
		/// and the optional toast; repeated calls just write true again. Passing showUser false
		/// suppresses the toast but not the event.
		/// </summary>
		public void SetUserFlag(string flag, bool showUser = true)
		{

            LgBaseClass.DebugLogWarning("SetUserFlag : " + flag + " true");

            if (TryGetValue<bool>(flag, false) == false)
            {
                DmUserFlagsData data = DmPersistentFsm.GetUserFlagsData();
                if(data != null)
                {
                    DmUserFlagHash hash = data.GetFlag(flag);

					Dictionary<string, object> props = new Dictionary<string, object>();
					props.Add("FlagName", flag);
					DmPersistentFsm.TrackEvent("FlagUnlockedEvent", props);

                    if (DmPopupDialogueFsm.IsAvailable() && showUser)
                    {
						LgEtceteraWrapper.GetApi().ShowToastMessage(hash.AwardedText);
                    }
                }
								
            }
			
			NeedToSave = true;
			SetValue<bool>(flag, true);

			// Reads the flag back only for its debug log line.
			GetUserFlag(flag);

		}

		/// <summary>
		/// Returns only keys that start with "Flag" and hold true, so flags with other names can be
		/// set but are not listed here.
		/// </summary>
		public string[] GetUserFlags()
		{
			ArrayList retVal = new ArrayList();
			foreach(DictionaryEntry ent in hash)
			{
				string key = ent.Key.ToString();
				if (!string.IsNullOrEmpty(key) && key.StartsWith("Flag"))
				{
					if (GetUserFlag(key))
					{
						retVal.Add(key);
					}
				}
			}

			return (string[])retVal.ToArray(typeof(string));
		}

	}

}

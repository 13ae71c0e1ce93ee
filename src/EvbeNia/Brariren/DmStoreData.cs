/*
 * Indexes store offers and user-flag definitions loaded as parsed records, and applies the flag
 * unlock rules. After parsing, DmStoreOffersData maps each offer by the product id for the active
 * billing portal into a static dictionary used by static lookups. DmUserFlagsData maps flags by
 * name and builds a static table from scene to flags. CheckUserFlagsForScene rolls a random chance
 * for each linked flag, and CheckUserFlagsForLaunchNumbers unlocks flags by days since install;
 * both set flags on DmInstanceData.data. Each constructor replaces its static table, so the static
 * methods see the latest instance's data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvbeNia.Brariren
{

	public class DmStoreOffersData : EvbeNia.Parse.LgParseData
    {
		/// <summary>
		/// Static and reset by every constructor, so the static lookups see offers from the most
		/// recently constructed instance.
		/// </summary>
		private static Dictionary<string, DmOffersParams> offersList;

		public DmStoreOffersData(string className) : base(className)
		{
			offersList = new Dictionary<string, DmOffersParams> ();
		}

		/// <summary>
		/// Offers are keyed by the id field for the current billing portal; for any other portal no
		/// offers are indexed. Dictionary.Add throws on a repeated key, which includes two offers
		/// that both lack that id, since a missing id reads as an empty string.
		/// </summary>
		protected override void OnPostInit ()
		{
			for (int i = 0; i < GetElementCount(); i++) 
			{
				var offerHash = GetElementAs<DmOffersParams> (i);
				switch(LgCore.EngineParams.BillingPortal)
				{
				case EvbeNiaParams.BillingPortals.Amazon:
					offersList.Add (offerHash.AmazonId, offerHash);
					break;
				case EvbeNiaParams.BillingPortals.Google:
					offersList.Add (offerHash.GoogleId, offerHash);
					break;
				case EvbeNiaParams.BillingPortals.Apple:
					offersList.Add (offerHash.AppleId, offerHash);
					break;
				}
			}
		}

		public static DmOffersParams GetOfferByDistributionId(string distributionId)
		{
			// The indexer throws KeyNotFoundException for an id that was never indexed.
			var retVal = offersList [distributionId];
			return retVal;
		}

		/// <summary>
		/// Ids come back in the dictionary's enumeration order, not in StoreOrder.
		/// </summary>
		public static string[] GetProductIds()
		{
			var ourList = new ArrayList ();
			foreach (KeyValuePair<string, DmOffersParams> pair in offersList)
				ourList.Add (pair.Key);
			return (string[])ourList.ToArray (typeof(string));
		}
    }

	/// <summary>
	/// Typed view over one store offer. GetValue getters such as Quantity, Cost and StoreOrder have
	/// no fallback; TryGetValue getters return the shown default.
	/// </summary>
	public class DmOffersParams : LGJSONNODES.HashNode
	{

		public DmOffersParams()
		{

		}

		public string objectId
		{
			get { return GetValue<string>("objectId"); }
		}

        public int Quantity
        {
            get { return GetValue<int>("Quantity"); }
        }

		public string Cost
		{
			get { return GetValue<string>("Cost"); }
		}

		public string Platform
		{
			get { return TryGetValue<string>("Platform", string.Empty); }
		}

		public bool Active
		{
			get { return TryGetValue<bool>("Active", false); }
		}

		public string AmazonId
		{
			get { return TryGetValue<string>("AmazonId", string.Empty); }
		}

		public string AppleId
		{
			get { return TryGetValue<string>("AppleId", string.Empty); }
		}

		public string GoogleId
		{
			get { return TryGetValue<string>("GoogleId", string.Empty); }
		}

		public int StoreOrder
		{
			get 
			{ 
				return GetValue<int>("StoreOrder"); 
			}
		}

		public string Description
		{
			get { return GetValue<string>("Description"); }
		}

		public string DisplayName
		{
			get { return GetValue<string>("DisplayName");}
		}

		public int DurationHours
		{
			get { return TryGetValue<int>("DurationHours", 0); }
		}

		public string MinVersion
		{
			get { return GetValue<string>("MinVersion"); }
		}

		public string SpecialOfferId
		{
			get { return TryGetValue<string>("SpecialOfferId", string.Empty); }
		}

		public string StoreIcon
		{
			get { return GetValue<string>("StoreIcon"); }
		}

		public string[] Products
		{
			// A '#'-separated list; empty pieces are dropped, and a missing field gives an empty
			// array.
			get { return TryGetValue<string>("Products", string.Empty).Split(new string[] { "#" }, System.StringSplitOptions.RemoveEmptyEntries); }
		}

		public bool Dev
		{
			get { return TryGetValue<bool>("Dev", false); }
		}

        public DmCurrencyType Currency
        {
            // Enum.Parse throws ArgumentException for a name that is not a DmCurrencyType member.
            get { return (DmCurrencyType)System.Enum.Parse(typeof(DmCurrencyType), GetValue<string>("Currency")); }
        }

	}

    public class DmUserFlagsData : EvbeNia.Parse.LgParseData
	{
	    /// <summary>
	    /// Maps each flag name to its definition; filled in OnPostInit and read by GetFlag.
	    /// </summary>
	    private Dictionary<string,DmUserFlagHash> dic;
        /// <summary>
        /// Maps each scene name to the flags that may unlock there; static and replaced by every
        /// constructor.
        /// </summary>
        public static Dictionary<string, ArrayList> slideUnlockDic;

		public DmUserFlagsData(string classname):base(classname)
		{
			dic = new Dictionary<string, DmUserFlagHash>();
            slideUnlockDic = new Dictionary<string, ArrayList>();
		}

        /// <summary>
        /// Returns null for an unknown flag name instead of throwing.
        /// </summary>
        public DmUserFlagHash GetFlag(string flagName)
        {
            DmUserFlagHash retVal = null;
            if(dic.ContainsKey(flagName))
            {
                retVal = dic[flagName];
            }

            return retVal;
        }

		protected override void OnPostInit()
		{
            for (int i = 0; i < GetElementCount(); i++)
            {
                DmUserFlagHash hash = GetElementAs<DmUserFlagHash>(i);
                // FlagName must be unique across records, since Dictionary.Add throws on a repeat.
                dic.Add(hash.FlagName, hash);

                // Create RandomUnlockSlides dictionary
                foreach (string slide in hash.RandomUnlockSlides)
                {
                    ArrayList arr = new ArrayList();
                    if (slideUnlockDic.ContainsKey(slide))
                    {
                        // The list is copied, extended and stored back. A flag that lists the same
                        // scene twice appears twice in the list and gets two rolls.
                        arr = new ArrayList(slideUnlockDic[slide]);
                        arr.Add(hash);
                        slideUnlockDic[slide] = arr;
                    }
                    else
                    {
                        arr.Add(hash);
                        slideUnlockDic.Add(slide, arr);
                    }
                }
            }

		}

        /// <summary>
        /// Each linked flag gets its own draw from RandomFloat(0, 1) and is set when the draw is at
        /// or below UnlockChance; with UnlockChance 0.25, a draw of 0.2 sets it and a draw of 0.3
        /// does not. Unknown scenes do nothing. DmInstanceData.data must already be initialised.
        /// </summary>
        public static void CheckUserFlagsForScene(string scene)
        {
            if (slideUnlockDic.ContainsKey(scene))
            {
                ArrayList flags = slideUnlockDic[scene];
                for (int i = 0; i < flags.Count; i++)
                {
                    DmUserFlagHash hash = (DmUserFlagHash)flags[i];
                    string flag = hash.FlagName;

                    float chance = LgBaseClass.RandomFloat(0, 1);
                    if (chance <= hash.UnlockChance)
                    {
                        LgBaseClass.DebugLogWarning("Setting flag : " + flag + " for panel : " + scene);
                        DmInstanceData.data.SetUserFlag(flag);
                    }
                    else
                    {
                        LgBaseClass.DebugLogWarning("Did not unlock flag : " + flag + " for panel : " + scene + " due to chance.");
                    }
                }
            }
        }

        /// <summary>
        /// Uses whole days since DateInstalled: an install 3 days and 5 hours ago gives ts.Days =
        /// 3, so every flag with DayUnlock from 0 to 3 is set. The default DayUnlock of -1 keeps a
        /// flag out. Flags already set are set again without a second event.
        /// </summary>
        public void CheckUserFlagsForLaunchNumbers()
        {
            DateTime baseTime = System.DateTime.Now;
            TimeSpan ts = DateTime.Now.Subtract(DmInstanceData.data.DateInstalled);
            int differenceInDays = ts.Days;

            LgBaseClass.DebugLogWarning("Day difference : " + differenceInDays);

            for(int i = 0; i < GetElementCount(); i++)
            {
                var hash = GetElementAs<DmUserFlagHash>(i);
                if(hash.DayUnlock != -1 && hash.DayUnlock <= differenceInDays)
                {
                    string flag = hash.FlagName;
                    LgBaseClass.DebugLogWarning("Setting flag : " + flag + " for DayUnlock event.");
                    DmInstanceData.data.SetUserFlag(flag);
                }
            }

        }

	}

    public class DmUserFlagHash : EvbeNia.Parse.ParseHash
    {

        public DmUserFlagHash()
        {

        }

        public string Description
        {
            get { return GetValue<string>("Description"); }
        }

        public string FlagName
        {
            get { return GetValue<string>("FlagName"); }
        }

        public string AwardedText
        {
            get { return GetValue<string>("AwardedText");}
        }

        public float UnlockChance
        {
            get { return TryGetValue<float>("UnlockChance", 0f); }
        }

        public int DayUnlock
        {
            // -1 when absent, which CheckUserFlagsForLaunchNumbers treats as never unlocking by
            // day.
            get { return TryGetValue<int>("DayUnlock", -1); }
        }

        public string[] RandomUnlockSlides
        {
            get {
                string[] retVal = new string[0];
                string stringVal = TryGetValue<string>("RandomUnlockSlides", string.Empty);
                if (!string.IsNullOrEmpty(stringVal))
                {
                    // Splits on ',' only, with no trimming and no dropping of empty pieces, so "a,
                    // b" gives "a" and " b"; scene names must match exactly.
                    retVal = stringVal.Split(new char[] { ','});
                }

                return retVal;

            }
        }

    }

}

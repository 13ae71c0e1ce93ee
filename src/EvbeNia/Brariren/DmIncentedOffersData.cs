/*
 * Filters incentive offer records down to those that fit the current distribution portal and game
 * version. DmIncentedOffersData wraps each parsed element as DmIncentedOffersParams and collects
 * the ones that pass into an array, keeping element order. DmIncentedOffersParams reads typed
 * fields from the record, with defaults for the optional keys.
 */
using System.Collections;
using UnityEngine;

namespace EvbeNia.Brariren
{

    public class DmIncentedOffersData : EvbeNia.Parse.LgParseData
    {

        public DmIncentedOffersData(string className)
            : base(className)
        {

        }

        /// <summary>
        /// Returns an empty array, not null, when nothing qualifies.
        /// </summary>
        public DmIncentedOffersParams[] GetAvailableOffers()
        {
            ArrayList retVal = new ArrayList();

            for (int i = 0; i < GetElementCount(); i++)
            {
                DmIncentedOffersParams hash = GetElementAs<DmIncentedOffersParams>(i);
                if (!hash.Active)
                    continue;

                // An empty Platform matches every portal. Otherwise three of the portals accept
                // either their own enum name or "Android", and one accepts only its own name; a
                // portal with no case here gets no platform check.
                if (!string.IsNullOrEmpty(hash.Platform))
                {
                    switch (LgCore.EngineParams.DistributionPortal)
                    {
                        case EvbeNiaParams.DistributionPortals.Amazon:
                            // Platform must equal the enum's ToString text exactly, so the
                            // spelling and case of the stored value matter.
                            if (!hash.Platform.Equals(EvbeNiaParams.DistributionPortals.Amazon.ToString()) && !hash.Platform.Equals("Android"))
                                continue;
                            break;

                        case EvbeNiaParams.DistributionPortals.Apple:
                            if (!hash.Platform.Equals(EvbeNiaParams.DistributionPortals.Apple.ToString()))
                                continue;
                            break;

                        case EvbeNiaParams.DistributionPortals.Google:
                            if (!hash.Platform.Equals(EvbeNiaParams.DistributionPortals.Google.ToString()) && !hash.Platform.Equals("Android"))
                                continue;
                            break;

                        case EvbeNiaParams.DistributionPortals.Nvidia:
                            if (!hash.Platform.Equals(EvbeNiaParams.DistributionPortals.Nvidia.ToString()) && !hash.Platform.Equals("Android"))
                                continue;
                            break;
                    }
                }

                // Bounds are inclusive: an offer is dropped only when its MinVersion converts
                // higher than the game version or its MaxVersion converts lower. Empty bounds are
                // ignored.
                int prodVersion = LgBaseClass.VersionStringToInt(LgCore.EngineParams.GameVersion);
                if (!string.IsNullOrEmpty(hash.MinVersion))
                {
                    int minProdVersion = LgBaseClass.VersionStringToInt(hash.MinVersion);
                    if (minProdVersion > prodVersion)
                        continue;
                }

                if (!string.IsNullOrEmpty(hash.MaxVersion))
                {
                    int maxProdVersion = LgBaseClass.VersionStringToInt(hash.MaxVersion);
                    if (prodVersion > maxProdVersion)
                        continue;
                }

                retVal.Add(hash);
            }

            return (DmIncentedOffersParams[])retVal.ToArray(typeof(DmIncentedOffersParams));
        }

    }

    /// <summary>
    /// Typed view over one incentive offer record; TryGetValue getters return the shown default for
    /// a missing key.
    /// </summary>
    public class DmIncentedOffersParams : LGJSONNODES.HashNode
    {

        public DmIncentedOffersParams()
        {

        }

        public string objectId
        {
            get { return GetValue<string>("objectId"); }
        }

        public bool Active
        {
            get { return TryGetValue<bool>("Active", false); }
        }

        public int RewardAmount
        {
            get { return TryGetValue<int>("RewardAmount", 0); }
        }

        public string Platform
        {
            get { return TryGetValue<string>("Platform", string.Empty); }
        }

        public int StoreOrder
        {
            get { return TryGetValue<int>("StoreOrder", 0); }
        }

        public string Description
        {
            get { return GetValue<string>("Description"); }
        }

        public string DisplayName
        {
            get { return GetValue<string>("DisplayName"); }
        }

        public string MinVersion
        {
            get { return TryGetValue<string>("MinVersion", string.Empty); }
        }

        public string MaxVersion
        {
            get { return TryGetValue<string>("MaxVersion", string.Empty); }
        }

        public string IconName
        {
            get { return TryGetValue<string>("IconName", string.Empty); }
        }

        public string FlagName
        {
            get { return TryGetValue<string>("FlagName", string.Empty); }
        }

        public bool Repeatable
        {
            // Offers are repeatable unless the record says otherwise.
            get { return TryGetValue<bool>("Repeatable", true); }
        }

        public DmRewardType RewardType
        {
            // Enum.Parse takes the stored name, or "None" when the key is absent; a name that is
            // not a DmRewardType member makes Enum.Parse throw ArgumentException.
            get { return (DmRewardType)System.Enum.Parse(typeof(DmRewardType), TryGetValue<string>("RewardType", "None")); }
        }

        public DmOfferType OfferType
        {
            // This has no default, so OfferType must be present and must name a DmOfferType
            // member.
            get { return (DmOfferType)System.Enum.Parse(typeof(DmOfferType), GetValue<string>("OfferType")); }
        }

    }

}

/*
 * Picks one advert to show from a list of JSON records by checking each record's active flag,
 * platform, game version range, franchise and scene URL. DmBrarirenAdvertData walks its parsed
 * elements, wraps each one as a DmAdvertParams and keeps the last one that passes every check.
 * DmAdvertParams only reads typed fields from the underlying hash, with fallback defaults.
 */
using System;

using UnityEngine;

namespace EvbeNia.Brariren
{
    public class DmBrarirenAdvertData : EvbeNia.Parse.LgParseData
    {
		
        public DmBrarirenAdvertData(string className)
            : base(className)
        {

        }

        /// <summary>
        /// Returns null when no record qualifies. retVal is overwritten on each pass, so a later
        /// qualifying record replaces an earlier one and the last match in element order wins.
        /// </summary>
        public DmAdvertParams GetAdvert()
        {
            DmAdvertParams retVal = null;
            // The running game version is converted once with the same VersionStringToInt used for
            // each record's bounds, so the comparisons are like for like.
            int prodVersion = LgBaseClass.VersionStringToInt(LgCore.EngineParams.GameVersion);

            for (int i = 0; i < GetElementCount(); i++)
            {
                DmAdvertParams advert = LGJSONNODES.SimpleNode.Create<DmAdvertParams>(GetElement(i).json, null, "root");
                LgBaseClass.DebugLogWarning("Checking Brariren Advert : " + advert.BackgroundImageName);
                if (!advert.Active)
                    continue;

                bool platformActive = false;
                // Platform holds '#'-separated names, and the record passes if
                // DmStaticArgs.CheckPlatform accepts any one of them; for example "A#B" passes
                // when either A or B is accepted.
                foreach (string platform in advert.Platform.Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    platformActive = DmStaticArgs.CheckPlatform(platform);
                    if (platformActive)
                        break;
                }
                // Platform defaults to an empty string, which splits into no entries, so this
                // check turns a missing or empty list into "all platforms".
                if (advert.Platform == null || string.IsNullOrEmpty(advert.Platform))
                {
                    platformActive = true;
                }

                if (!platformActive)
                    continue;

                if (!string.IsNullOrEmpty(advert.MinProductVersion))
                {
                    int minProdVersion = LgBaseClass.VersionStringToInt(advert.MinProductVersion);
                    // Both bounds are inclusive: a game version equal to the minimum or the
                    // maximum passes, and an empty bound is not checked.
                    if (prodVersion < minProdVersion)
                        continue;
                }

                if (!string.IsNullOrEmpty(advert.MaxProductVersion))
                {
                    int maxProdVersion = LgBaseClass.VersionStringToInt(advert.MaxProductVersion);
                    if (prodVersion > maxProdVersion)
                        continue;
                }

                // An empty franchise list accepts every product; otherwise PRODUCT_NAME must match
                // one entry exactly, case included.
                bool franchiseOk = false;
                if(advert.FranchiseId != null && advert.FranchiseId.Length > 0)
                {
                    foreach(string productName in advert.FranchiseId)
                    {
                        if(productName.Equals(DmStaticArgs.PRODUCT_NAME))
                        {
                            franchiseOk = true;
                            break;
                        }
                    }
                }
                else
                {
                    franchiseOk = true;
                }

                if(!franchiseOk)
                {
                    continue;
                }
                // A record with no Scene child or no Scene url is skipped even if every other
                // check passed.
                if (advert.Scene == null)
                    continue;

                if (string.IsNullOrEmpty(advert.Scene.url))
                    continue;

                retVal = advert;
            }

            if (retVal == null)
                LgBaseClass.DebugLogWarning("Not advert here");
            else
                LgBaseClass.DebugLogWarning("Returning advert : " + retVal.BackgroundImageName);

            return retVal;
        }

    }

    /// <summary>
    /// Typed view over one advert record. Getters using TryGetValue fall back to the shown default
    /// when the key is missing, while objectId, Scene and AdditiveSceneName use GetValue or
    /// GetChild with no fallback.
    /// </summary>
    public class DmAdvertParams : LGJSONNODES.HashNode
    {

        public DmAdvertParams()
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

        public EvbeNia.Parse.ParseFileHash Scene
        {
            get { return GetChild<EvbeNia.Parse.ParseFileHash>("Scene"); }
        }

        public string AdditiveSceneName
        {
            get { return GetValue<string>("AdditiveSceneName"); }
        }

        public string Link
        {
            get { return TryGetValue<string>("Link", string.Empty); }
        }

        public string ButtonContinueImageName
        {
            get { return TryGetValue<string>("ButtonContinueImageName", string.Empty); }
        }

        public string ButtonImageName
        {
            get { return TryGetValue<string>("ButtonImageName", string.Empty); }
        }

        public string BackgroundImageName
        {
            get { return TryGetValue<string>("BackgroundImageName", string.Empty); }
        }

        public string MinProductVersion
        {
            get { return TryGetValue<string>("MinProductVersion", string.Empty); }
        }

        public string MaxProductVersion
        {
            get { return TryGetValue<string>("MaxProductVersion", string.Empty); }
        }

        public string[] FranchiseId
        {
            // Splits on '#' and drops empty pieces, so a missing field gives an empty array rather
            // than one empty name.
            get { return TryGetValue<string>("FranchiseId", string.Empty).Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries); }
        }

        public string Platform
        {
            get { return TryGetValue<string>("Platform", string.Empty); }
        }

        public int Views
        {
            get { return TryGetValue<int>("Views", 0); }
        }

    }

}

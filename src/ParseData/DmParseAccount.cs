/*
 * Typed accessors over JSON hash nodes for a card order string, player credits, a franchise id and
 * card records. Each property reads with a default and writes straight back to the hash.
 * DmPlayerParseAccount holds static references to the constants and stats nodes.
 */
using UnityEngine;

namespace ParseData
{
    public class ConstantGameData : EvbeNia.LGJSONNODES.HashNode
    {

        public ConstantGameData()
        {

        }

        public string cardOrder{
            get { return TryGetValue<string>("cardOrder", string.Empty); }
            set { SetValue<string>("cardOrder", value); }
        }
    }

    public class PlayerStats : EvbeNia.LGJSONNODES.HashNode
    {

        public PlayerStats()
        {

        }

        public int credits
        {
            get { return TryGetValue<int>("credits", 0); }
            set { SetValue<int>("credits", value); }
        }
    }

    public class Yoto2Franchise : EvbeNia.LGJSONNODES.HashNode
    {

        public Yoto2Franchise()
        {

        }

        /// <summary>
        /// Backed by the key "franchise", not "franchiseId".
        /// </summary>
        public string franchiseId
        {
            get { return TryGetValue<string>("franchise", string.Empty); }
            set { SetValue<string>("franchise", value); }
        }
    }

    public class Yoto2Cards : EvbeNia.LGJSONNODES.HashNode
    {

        public Yoto2Cards()
        {

        }

        public string cardDisplayName
        {
            get { return TryGetValue<string>("cardDisplayName", string.Empty); }
            set { SetValue<string>("cardDisplayName", value); }
        }

        public int cardId
        {
            get { return TryGetValue<int>("cardId", 0); }
            set { SetValue<int>("cardId", value); }
        }

        public string imageUrl
        {
            get { return TryGetValue<string>("imageUrl", string.Empty); }
            set { SetValue<string>("imageUrl", value); }
        }

        public int rarity
        {
            get { return TryGetValue<int>("rarity", 0); }
            set { SetValue<int>("rarity", value); }
        }

		/// <summary>
		/// Kept as one string; its format is not parsed here.
		/// </summary>
		public string preReqs
		{
            get { return TryGetValue<string>("preReqs", string.Empty); }
            set { SetValue<string>("preReqs", value); }
		}

    }

}

public static class DmPlayerParseAccount
{

    /// <summary>
    /// Static fields with no initialiser, so they read null until something assigns them.
    /// </summary>
    public static ParseData.ConstantGameData constantGameData;
    public static ParseData.PlayerStats playerStats;

    public static void SyncLocalFromServerNow()
    {

    }

    public static void AddCard(int cardId)
    {

    }

}

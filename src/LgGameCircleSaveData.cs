/*
 * Persists leaderboard scores and achievement progress in Unity PlayerPrefs as one JSON string.
 * Init reads and decodes the stored string into a node tree rooted at GameCircleInstance, whose
 * child hashes and arrays are created on first access. The Add methods fill new array elements
 * from update objects, and Save encodes the whole tree back under the same key. Init must run
 * before Save or any use of data, which is null until then.
 */
using EvbeNia;
using EvbeNia.LGJSONNODES;
using UnityEngine;

public class LgGameCircleSaveData : LgBaseClass
{
    private const string GAMECIRCLE_DATA_PREF = "LgGameCircleSaveData";
    public static GameCircleInstance data;

    public static void Init()
    {
        // Stays null when the key is missing or holds an empty string, and that null is what
        // Create receives.
        object jnode = null;
        string jstring = PlayerPrefs.GetString(GAMECIRCLE_DATA_PREF);
        if (jstring.Length > 0)
        {
            jnode = JSON.JsonDecode(jstring); //  deserialize
        }
        data = EvbeNia.LGJSONNODES.SimpleNode.Create<GameCircleInstance>(jnode, null, "root");
    }

    public static void Save()
    {
        // Encodes the whole tree, including entries added since Init, and replaces the previous
        // string under the key.
        string jstring = JSON.JsonEncode(data.json); //  serialize
        PlayerPrefs.SetString(GAMECIRCLE_DATA_PREF, jstring);
    }
}

public class GameCircleInstance : HashNode
{
    public LeaderboardScoreUpdateHash LeaderboardScoresHash {
        get { return GetOrCreateChild<LeaderboardScoreUpdateHash>("LeaderboardScoresHash"); } }

    public AchievementProgressUpdateHash AchievementProgressHash {
        get { return GetOrCreateChild<AchievementProgressUpdateHash>("AchievementProgressHash"); } }

}

public class LeaderboardScoreUpdateHash : HashNode
{
    public NodeArrayNode <LeaderboardScoreData> LeaderboardScoreData {
            get { return GetOrCreateChild<NodeArrayNode <LeaderboardScoreData>>("LeaderboardScoreData"); } }

    /// <summary>
    /// Each call takes a fresh element from the array's Add and fills it; nothing checks for an
    /// existing entry with the same leaderboard id.
    /// </summary>
    public LeaderboardScoreData Add( LeaderboardScoreUpdate item )
    {
        LeaderboardScoreData sd = LeaderboardScoreData.Add();
        sd.LeaderboardId = item.leaderboardId;
        // Narrowed to int to match the stored Score property.
        sd.Score = (int)item.score;
        return sd;
    }
}

public class LeaderboardScoreData : HashNode
{
    public string LeaderboardId { 
        get { return GetValue<string>("LeaderboardId"); }
        set { SetValue<string>("LeaderboardId", value); } }
    
    public int Score {
            get { return GetValue<int>("Score"); }
            set { SetValue<int>("Score", value); } }
}

public class AchievementProgressUpdateHash : HashNode
{
    public NodeArrayNode <AchievementProgressData> AchievementProgressData {
            get { return GetOrCreateChild<NodeArrayNode <AchievementProgressData>>("AchievementProgressData"); } }

    /// <summary>
    /// Same pattern as the leaderboard version: a new element per call, with no lookup by
    /// achievement id.
    /// </summary>
    public AchievementProgressData Add( AchievementProgressUpdate item )
    {
        AchievementProgressData sd = AchievementProgressData.Add();
        sd.AchievementId = item.achievementId;
        sd.Progress = item.progress;
        return sd;
    }
}

public class AchievementProgressData : HashNode
{
    public string AchievementId {
        get { return GetValue<string>("AchievementId"); }
        set { SetValue<string>("AchievementId", value); } }
    
    public float Progress {
            get { return GetValue<float>("Progress"); }
            set { SetValue<float>("Progress", value); } }
}

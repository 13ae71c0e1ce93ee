/// <summary>
/// Values the whole game shares: the spellbook and difficulty kinds, and flags kept for one session.
/// </summary>
public class SwGlobals
{
	public enum Spellbook
	{
		DEBUG_NONE,
		BookOfTheDead,
		BookOfIce,
		BookOfThunder,
		BookOfWind
	}

	public enum LevelDifficulty
	{
		Easy,
		Medium,
		Hard,
		Nightmare
	}

	// Session flags: they start over each time the game starts.
	public static bool firstTimeAtCampaignTab = true;
	public static bool messageSeenThisSession = false;
}

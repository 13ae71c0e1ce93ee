using UnityEngine;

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

	/// <summary>
	/// The campaign map's villages in order, in the 480x320 reference screen that
	/// SwGameUtils.ToDroidScreenCoords takes. The castle sits on index CurrentLevel - 1 and moves to
	/// index CurrentLevel, so the campaign tab reads up to index 50 (its stage cutoff is 51). The
	/// trail snakes down from the top left, ten villages a row.
	/// </summary>
	public static Vector2[] mapPositions = new Vector2[]
	{
		new Vector2(60, 250), new Vector2(100, 250), new Vector2(140, 250), new Vector2(180, 250), new Vector2(220, 250), new Vector2(260, 250), new Vector2(300, 250), new Vector2(340, 250), new Vector2(380, 250), new Vector2(420, 250),
		new Vector2(420, 210), new Vector2(380, 210), new Vector2(340, 210), new Vector2(300, 210), new Vector2(260, 210), new Vector2(220, 210), new Vector2(180, 210), new Vector2(140, 210), new Vector2(100, 210), new Vector2(60, 210),
		new Vector2(60, 170), new Vector2(100, 170), new Vector2(140, 170), new Vector2(180, 170), new Vector2(220, 170), new Vector2(260, 170), new Vector2(300, 170), new Vector2(340, 170), new Vector2(380, 170), new Vector2(420, 170),
		new Vector2(420, 130), new Vector2(380, 130), new Vector2(340, 130), new Vector2(300, 130), new Vector2(260, 130), new Vector2(220, 130), new Vector2(180, 130), new Vector2(140, 130), new Vector2(100, 130), new Vector2(60, 130),
		new Vector2(60, 90), new Vector2(100, 90), new Vector2(140, 90), new Vector2(180, 90), new Vector2(220, 90), new Vector2(260, 90), new Vector2(300, 90), new Vector2(340, 90), new Vector2(380, 90), new Vector2(420, 90),
		new Vector2(420, 50)
	};
}

using UnityEngine;
using EvbeNia;
using EvbeNia.FileIO;
using EvbeNia.LGJSONNODES;

/// <summary>
/// Helpers the whole game shares: screen and world coordinates, gravity, loading data hashes, the
/// soul costs of the lab and soul pit, and the running totals of the level being played.
/// </summary>
public static class SwGameUtils
{
	/// <summary>
	/// The game is laid out on a 480x320 screen with the origin at its bottom left, one screen point
	/// to one world unit; the world has its origin at the middle of that screen.
	/// </summary>
	private const float REFERENCE_HALF_WIDTH = 240.0f;
	private const float REFERENCE_HALF_HEIGHT = 160.0f;

	/// <summary>
	/// Added to a flying body's motion, in units per physics step, once per second of flight.
	/// </summary>
	public static readonly Vector2 GRAVITY_VECTOR = new Vector2(0.0f, -50.0f);

	/// <summary>
	/// Souls a soul bomb costs with no lab upgrade; each soul bomb level takes one off.
	/// </summary>
	private const int SOUL_BOMB_BASE_COST = 6;

	/// <summary>
	/// Souls the HUD's soul bomb button and the research tab show; set by SetSoulBombCost.
	/// </summary>
	public static int curSoulBombSoulCost = SOUL_BOMB_BASE_COST;

	/// <summary>
	/// Seconds a captured unit spirals into the soul pit, and with the pH upgrade.
	/// </summary>
	private const float SOUL_PIT_SPIRAL_TIME = 2.0f;
	private const float SOUL_PIT_SPIRAL_TIME_PH = 1.0f;

	/// <summary>
	/// Gold a kill or capture earns at Medium, indexed by SwEnemyType.
	/// </summary>
	private static readonly int[] KILL_CREDIT_BY_TYPE = new int[]
	{
		25,		// Hammer
		40,		// Cannon
		30,		// Flyer
		30,		// Wizard
		50,		// BigstickMelee
		50,		// BigstickRanged
		10,		// Weaponless
		15,		// Swordman
		15,		// Spearman
		20,		// Axeman
		25,		// Flamer
		1000	// JunkTitan
	};

	/// <summary>
	/// The level scene waits on this before it starts. It is the persistent FSM's own signal that its
	/// managers are online, so a level opened at boot or loaded again waits for them.
	/// </summary>
	public static bool LevelGreenLight
	{
		get { return LgCore.CorePersistentFsm.IsInitialized(); }
	}

	/// <summary>
	/// A point of the reference screen (or a touch on it) to world space: (550, 90) is (310, -70).
	/// </summary>
	public static Vector3 ToDroidScreenCoords(float x, float y, float z = 0.0f)
	{
		return new Vector3(x - REFERENCE_HALF_WIDTH, y - REFERENCE_HALF_HEIGHT, z);
	}

	public static Vector3 ToDroidScreenCoords(Vector3 screenPoint)
	{
		return ToDroidScreenCoords(screenPoint.x, screenPoint.y, screenPoint.z);
	}

	/// <summary>
	/// The inverse of ToDroidScreenCoords: a world point to the reference screen.
	/// </summary>
	public static Vector3 ToiOSScreenCoords(float x, float y, float z)
	{
		return new Vector3(x + REFERENCE_HALF_WIDTH, y + REFERENCE_HALF_HEIGHT, z);
	}

	public static Vector2 Vec3ToVec2(Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}

	/// <summary>
	/// True when a world point lies beyond the edges of the reference screen.
	/// </summary>
	public static bool IsOutsideScreen(Vector3 worldPosition)
	{
		return worldPosition.x < -REFERENCE_HALF_WIDTH || worldPosition.x > REFERENCE_HALF_WIDTH
			|| worldPosition.y < -REFERENCE_HALF_HEIGHT || worldPosition.y > REFERENCE_HALF_HEIGHT;
	}

	/// <summary>
	/// Reads a JSON text asset under Resources into a typed hash, e.g. "Levels/Level_Otto_3".
	/// </summary>
	public static T LoadHashFromFile<T>(string path) where T : SimpleNode, new()
	{
		LgTxtFileReader reader = new LgTxtFileReader();
		return SimpleNode.CreateFromJsonString<T>(reader.ReadFile(path));
	}

	/// <summary>
	/// Each soul bomb level takes one soul off the cost; without the lab there is no level to count.
	/// </summary>
	public static void SetSoulBombCost()
	{
		if (SwGameInstance.player.labAvailable)
		{
			curSoulBombSoulCost = SOUL_BOMB_BASE_COST - SwGameInstance.player.LabSoulbombLevel;
		}
		else
		{
			curSoulBombSoulCost = SOUL_BOMB_BASE_COST;
		}
	}

	/// <summary>
	/// The acid of the pH upgrade halves the time the soul pit takes over a capture.
	/// </summary>
	public static float GetSoulPitPH()
	{
		if (SwGameInstance.player.SoulpitPhUnlocked)
		{
			return SOUL_PIT_SPIRAL_TIME_PH;
		}
		return SOUL_PIT_SPIRAL_TIME;
	}

	/// <summary>
	/// Counts a kill (or capture) and adds the gold its enemy type is worth.
	/// </summary>
	public static void CreditKillByType(SwEnemyType type)
	{
		++LevelEventsInfo.numKills;
		LevelEventsInfo.killCreditTotal += KILL_CREDIT_BY_TYPE[(int)type];
	}

	/// <summary>
	/// Scales the level's kill credit by the player's difficulty, once, before the war report pays
	/// it: Easy 0.75, Medium 1, Hard 1.5, Nightmare 2.
	/// </summary>
	public static void UpdateKillCreditForDiff()
	{
		float factor = 1.0f;
		switch (SwGameInstance.player.Difficulty)
		{
			case SwGlobals.LevelDifficulty.Easy:
				factor = 0.75f;
				break;
			case SwGlobals.LevelDifficulty.Hard:
				factor = 1.5f;
				break;
			case SwGlobals.LevelDifficulty.Nightmare:
				factor = 2.0f;
				break;
		}
		LevelEventsInfo.killCreditTotal = (int)(LevelEventsInfo.killCreditTotal * factor);
	}

	/// <summary>
	/// What happened in the level being played. It outlives the level scene, so the prize wheel and
	/// the war report read it, and the war report commits it to the player.
	/// </summary>
	public static class LevelEventsInfo
	{
		public static float health;
		public static float maxHealth;

		public static int currentSouls;
		public static int numSoulCaps;
		public static int numKills;
		public static int killCreditTotal;

		public static int startingZombies;
		public static int currentZombies;
		public static int zombiesKilled;

		public static bool necroPresent;
		public static bool necroKilled;
		public static bool giantPresent;
		public static bool anySpellUsed;
		public static bool anySpecialUsed;

		/// <summary>
		/// Starts a level from the player: their souls and archers, and which of the necromancer and
		/// the giant take part. The level scene sets the wall's health itself.
		/// </summary>
		public static void ResetLevelInfo()
		{
			currentSouls = SwGameInstance.player.Souls;
			numSoulCaps = 0;
			numKills = 0;
			killCreditTotal = 0;

			startingZombies = SwGameInstance.player.Archers;
			currentZombies = startingZombies;
			zombiesKilled = 0;

			necroPresent = SwGameInstance.player.necrotowerAvailable && SwGameInstance.player.Wizard;
			necroKilled = false;
			giantPresent = SwGameInstance.player.giantAvailable && SwGameInstance.settings.GiantCliffUnlocked;
			anySpellUsed = false;
			anySpecialUsed = false;
		}

		public static void DecrimentSouls(int amount)
		{
			currentSouls -= amount;
		}

		/// <summary>
		/// Writes the level's outcome into the player, which the war report then saves: the souls
		/// left, the archers left, and a necromancer killed in battle lost until revived.
		/// </summary>
		public static void CommitLevelInfoToPlayerSave()
		{
			SwGameInstance.UpdateCurrency(SwGameInstance.Currency.Souls, currentSouls - SwGameInstance.player.Souls);
			SwGameInstance.player.Archers = currentZombies;
			if (necroKilled)
			{
				SwGameInstance.player.Wizard = false;
			}
		}
	}
}

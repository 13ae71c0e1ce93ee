using UnityEngine;
using System.Collections.Generic;
using EvbeNia;
using EvbeNia.FileIO;

/// <summary>
/// Singleton that loads unit and difficulty config once. It serves static lookups and memoized
/// speed values.
/// </summary>
public class SwEnemyManager : LgObject {
	
	private static SwUnitsAttributesHash.UnitsAttributesHash attributeHash; //gets value from SwUnitsAttributesHash
	public static SwDifficultySettingsHash.DifficultyHash difficultyHash; //gets value from SwDifficultySettingsHash
	
	private static SwEnemyManager onlyInstance = null;
	
	//Private memoization dictionaries- DO NOT accidentally use this memo pattern when values can change during runtime!
	private static Dictionary<string, float> xSpeedBaseDict; //cached values are got from: SwEnemyManager.GetUnitAttributes(enemyType).unitSpeedX
	private static Dictionary<string, float> xSpeedVarDict;//cached values use data from: value is the unitSpeedY of a unit times percentage increase specified in difficulty hash
	/// <summary>
	/// Because this memo includes the current level and difficulty, a value cached at level 3 is
	/// still returned after the player moves on to level 4.
	/// </summary>
	private static Dictionary<string, float> speedFactorVarDict; // cached values use level progression (get ..player.CurrentLevel) values from SwEnemyWaveCreation


	public SwEnemyManager() : base("EnemyManager") {
		// Only asserts; a second construction would still go on to replace the static config
		// hashes and empty the memos.
		LgBaseClass.DebugAssert(onlyInstance == null, "Can't have two EnemyManagers");
                onlyInstance = this;

		// Config must load before any static getter runs, or attributeHash and difficultyHash are
		// still null.
		attributeHash = LoadAttributesFromJSON();
		difficultyHash = LoadDifficultySettingsFromJSON();
		
		// Recreating these dictionaries here resets every cached speed whenever a new manager is
		// built.
		xSpeedBaseDict = new Dictionary<string, float>();
		xSpeedVarDict = new Dictionary<string, float>();
		speedFactorVarDict = new Dictionary<string, float>();
	}

	///<summary>Get Enemy Unit Attributes, such as Health, speeds, cost, xp rewards.</summary>
	private static SwUnitsAttributesHash.UnitsAttributesHash LoadAttributesFromJSON() {
		LgTxtFileReader txtFileReader = new LgTxtFileReader();
		string jstring = txtFileReader.ReadFile("ConfigFiles/SWUnitsAttributes");
		return SwUnitsAttributesHash.UnitsAttributesHash.CreateFromJsonString<SwUnitsAttributesHash.UnitsAttributesHash>(jstring);
	}
	
	/// <summary>Get Unit Difficult Settings such as factors for cycle times and probabilities of units becoming better</summary>
	private static SwDifficultySettingsHash.DifficultyHash LoadDifficultySettingsFromJSON() {
		LgTxtFileReader txtFileReader = new LgTxtFileReader();
		string jstring = txtFileReader.ReadFile("ConfigFiles/Difficulty_Settings");
		return SwDifficultySettingsHash.DifficultyHash.CreateFromJsonString<SwDifficultySettingsHash.DifficultyHash>(jstring);
	}
	
	
	public override void Destroy() {
		onlyInstance = null;
		base.Destroy();
	}
	
	// This setting ensures all objects that use xSpeed use the same proven value
	public static float GetUnitXSpeedBase(string enemyType) {
		if (!xSpeedBaseDict.ContainsKey(enemyType)) {
			xSpeedBaseDict.Add(enemyType, (float)GetUnitAttributes(enemyType).unitSpeedX);
		}
		return xSpeedBaseDict[enemyType];
	}

	// This setting ensures all objects that use xSpeedVariance use the same proven value
	public static float GetUnitXSpeedVar(string enemyType) {
		if (!xSpeedVarDict.ContainsKey(enemyType)) {
			// Worked example: unitSpeedY 2 with a difficulty factor of 1.5 caches 3 for that type.
			xSpeedVarDict.Add(enemyType, (float)GetUnitAttributes(enemyType).unitSpeedY * //defined by attributes
				difficultyHash.speedVarianceIncreaseFactor.GetValueForDifficulty(SwGameInstance.player.Difficulty)); //defined by difficulty
		}
		return xSpeedVarDict[enemyType];
	}
	
	// This setting ensures all objects that use speedFactorVar use the same proven value
	public static float GetUnitSpeedFactorVar(string enemyType) {
		if (!speedFactorVarDict.ContainsKey(enemyType)) {
			// Worked example: speed factor 0.1, multiplier 2, level 5 gives 0.1 × 2 × 5 = 1.
			speedFactorVarDict.Add(enemyType, (float) difficultyHash.speedIncreaseFactor.GetValueForDifficulty(SwGameInstance.player.Difficulty) * 
				difficultyHash.levelDifficultyMultiplyer.GetValueForDifficulty(SwGameInstance.player.Difficulty) *
				SwGameInstance.player.CurrentLevel); //factors all come from difficulty hash
		}
		return speedFactorVarDict[enemyType];
	}
	
	
	public static SwUnitsAttributesHash.UnitHash GetUnitAttributes(string unitID) {
		return attributeHash.GetUnitHash(unitID);
	}

}

/*
 * Holds one enemy wave's plan: unit counts per type, stacks of unit types, sub-wave size and
 * timing. The constructor only allocates empty collections.
 */
using EvbeNia;
using System.Collections.Generic;
using EvbeNia.LGJSONNODES;

public class SwEnemyWaves : LgBaseClass {

	public Dictionary<SwEnemyType, int> unitCount;
	public Stack<SwEnemyType> remainingUnits;
	public Stack<SwEnemyType> unitTypes;
	public float timeBetweenSubWaves;
	public float wavePadding;
	public int unitsPerSubWave;

	public SwEnemyWaves() : base() {
		unitCount = new Dictionary<SwEnemyType, int>();
		remainingUnits = new Stack<SwEnemyType>();
		unitTypes = new Stack<SwEnemyType>();
	}
}

/*
 * Keeps a stack of ready enemy state machines of one generic type. FillPool creates and starts
 * them under a parent object found by name, Spawn pops one and calls its Spawn, and Push reparents
 * a returned enemy and stacks it again. FillPool must run first, since it creates the stack.
 */
using System.Collections.Generic;
using EvbeNia;
using EvbeNia.FsmManagement;

public class EnemyPool<enemyFsm> where enemyFsm : SwEnemyFsm, new()
{
	public Stack<enemyFsm> pool;
	private UnityEngine.GameObject parentGameObject;

	public SwEnemyType type;

	public EnemyPool(SwEnemyType type)
	{
		this.type = type;
	}

	public void FillPool(string parentObject, int count)
	{
		parentGameObject = LgBaseClass.FindGameObject(parentObject);
		pool = new Stack<enemyFsm>();
		// A zero or negative count leaves an empty but usable stack.
		if (count <= 0) return;
		for (int i = 0; i < count; i++)
		{
			enemyFsm obj = new enemyFsm();
			pool.Push(obj);
			obj.Start(parentGameObject);
		}
	}

	public int AvailableCount()
	{
		return pool.Count;
	}

	private enemyFsm Pop()
	{
		if (pool.Count > 0)
		{
			enemyFsm result = pool.Pop();
			return result;
		}
		else
		{
			LgBaseClass.DebugLogWarning("Trying to extract from an empty pool.");
			return null;
		}
	}

	public SwEnemyFsm Spawn()
	{
		SwEnemyFsm spawnedItem = this.Pop();
		// An empty pool logs a warning in Pop and hands back null here.
		if (spawnedItem == null) return null;
		spawnedItem.Spawn();
		return spawnedItem;
	}

	public void Push(enemyFsm item)
	{
		item.GetGameObject().transform.parent = this.parentGameObject.transform;
		item.GetGameObject().transform.localPosition = UnityEngine.Vector3.zero;
		pool.Push(item);
	}
}

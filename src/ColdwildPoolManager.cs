/*
 * Pools GameObjects per prefab, keyed by the prefab's instance ID. Create reuses a deactivated
 * instance from that prefab's queue or instantiates a new child of the pool, and records which
 * prefab each handed-out object came from. Return uses that record to deactivate the object and
 * queue it again. After TurnOff, Create returns null and Return refuses objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColdwildPoolManager : SingletonTemplate<ColdwildPoolManager>
{
	public static ColdwildPoolManager activePool => instance;

	private bool turnedOn = true;

	private Dictionary<int, Queue<GameObject>> pooledObjects = new Dictionary<int, Queue<GameObject>>();

	/// <summary>
	/// Maps a handed-out object's instance ID to the prefab key of its queue; an entry exists only
	/// between Create and Return.
	/// </summary>
	private Dictionary<int, int> retrievedObjectKeys = new Dictionary<int, int>();

	public static T Create<T>(T prefab, Vector3 position, Quaternion rotation) where T : MonoBehaviour
	{
		if ((bool)prefab.gameObject)
		{
			return Create(prefab.gameObject, position, rotation).GetComponent<T>();
		}
		return null;
	}

	public static void TurnOff()
	{
		activePool.turnedOn = false;
	}

	public static GameObject CreateAndRescale(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		GameObject created = Create(prefab, position, rotation);
		if ((bool)created)
		{
			created.transform.localScale = Vector3.one;
		}
		return created;
	}

	public static GameObject CreateAndRescale(GameObject prefab) => CreateAndRescale(prefab, Vector3.zero, Quaternion.identity);

	public static GameObject Create(GameObject prefab, Vector3 position = default) => Create(prefab, position, Quaternion.identity);

	public static GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (!activePool.turnedOn)
		{
			return null;
		}
		GameObject created;
		int instanceID = prefab.GetInstanceID();
		if (activePool.pooledObjects.ContainsKey(instanceID))
		{
			Queue<GameObject> queue = activePool.pooledObjects[instanceID];
			if (queue.Count > 0)
			{
				created = queue.Dequeue();
				created.SetActive(value: true);
			}
			else
			{
				created = Object.Instantiate(prefab, activePool.transform);
			}
		}
		else
		{
			activePool.pooledObjects.Add(instanceID, new Queue<GameObject>());
			created = Object.Instantiate(prefab, activePool.transform);
		}
		// Dictionary.Add throws if the object is already recorded, so an object must be returned
		// before it is handed out again.
		activePool.retrievedObjectKeys.Add(created.GetInstanceID(), instanceID);
		created.transform.position = position;
		created.transform.rotation = rotation;
		return created;
	}

	public static bool Return(GameObject obj)
	{
		if (activePool == null || !activePool.turnedOn)
		{
			return false;
		}
		int instanceID = obj.GetInstanceID();
		if (activePool.retrievedObjectKeys.ContainsKey(instanceID))
		{
			int prefabId = activePool.retrievedObjectKeys[instanceID];
			activePool.retrievedObjectKeys.Remove(instanceID);
			activePool.pooledObjects[prefabId].Enqueue(obj);
			obj.SetActive(value: false);
			return true;
		}
		// Objects this pool did not hand out, or that were already returned, are left untouched.
		return false;
	}

	private static void Clear()
	{
		foreach (KeyValuePair<int, Queue<GameObject>> prefabQueue in activePool.pooledObjects)
		{
			prefabQueue.Value.Clear();
		}
		activePool.pooledObjects.Clear();
	}
}

/*
 * Called for each update of the map view, it first pools events farther than despawnDistance from
 * the ship. On a timer, it then spawns one event at a random angle and distance, clamped to the
 * map's bounds. Each event gets Remove as its callback, so events that finish also leave the list
 * and return to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

// Spawns storms and resource events around the ship while it sails the world map, and removes those left far behind
public class EventFactory : MonoBehaviour
{
	public StormEvent stormPrefab;
	public ResourceGatherEvent[] resourceEventPrefabs;
	public int maxActiveEvents = 3;
	public float spawnInterval = 8f;
	public float stormChance = 0.35f;
	public float minSpawnDistance = 150f;
	public float maxSpawnDistance = 400f;
	public float despawnDistance = 700f;

	private List<MapRandomEvent> activeEvents = new List<MapRandomEvent>();
	private float spawnTimer;

	public void EvaluateSpawnNecessity(MapWindow window, RectTransform ship)
	{
		// The loop runs backwards because Remove deletes entries from the list being walked.
		for (int i = activeEvents.Count - 1; i >= 0; i--)
		{
			if (Vector2.Distance((activeEvents[i].transform as RectTransform).anchoredPosition, ship.anchoredPosition) > despawnDistance)
			{
				Remove(activeEvents[i]);
			}
		}

		spawnTimer += Time.deltaTime;
		// The timer keeps counting while the event cap is reached, so the next spawn happens as
		// soon as a slot frees up.
		if (spawnTimer < spawnInterval || activeEvents.Count >= maxActiveEvents)
			return;
		spawnTimer = 0f;

		GameMap map = Profile.getInstance().activeSession.currentMap;
		float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
		float distance = Random.Range(minSpawnDistance, maxSpawnDistance);
		Vector2 position = ship.anchoredPosition + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * distance;
		// Clamping can place an event closer than minSpawnDistance when the ship is near a map
		// edge.
		position = new Vector2(Mathf.Clamp(position.x, 0f, map.GetMapW()), Mathf.Clamp(position.y, 0f, map.GetMapH()));

		// A storm is chosen when there are no resource prefabs or when the roll falls below
		// stormChance (0.35 by default); otherwise one resource prefab is picked at random.
		MapRandomEvent prefab = (resourceEventPrefabs.Length == 0 || Random.value < stormChance) ? (MapRandomEvent)stormPrefab : resourceEventPrefabs[Random.Range(0, resourceEventPrefabs.Length)];
		MapRandomEvent newEvent = ColdwildPoolManager.Create(prefab, Vector3.zero, Quaternion.identity);
		newEvent.transform.SetParent(window.eventInteractButton.transform.parent);
		newEvent.transform.localScale = Vector3.one;
		(newEvent.transform as RectTransform).anchoredPosition = position;
		newEvent.Init(window, newEvent.eventType, Remove);
		activeEvents.Add(newEvent);
	}

	private void Remove(MapRandomEvent mapEvent)
	{
		// A second Remove of the same event does nothing, so the object is not returned to the
		// pool twice.
		if (activeEvents.Remove(mapEvent))
		{
			ColdwildPoolManager.Return(mapEvent.gameObject);
		}
	}
}

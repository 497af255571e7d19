/*
 * Plays water drops flying from a point to this fish, then adds the fed amount to the
 * FEED_THE_MONSTER goal. Once the goal is met it freezes the fish's island, then refreshes the
 * objectives view. The achievement, the success sound and onDone run whether or not the map has
 * that goal.
 */
using DG.Tweening;
using UnityEngine;

// Sam, the huge fish: the water poured into it counts towards the feeding goal; once fully fed it stops wandering the map
public class FishGod : MonoBehaviour
{
	public const int MAX_DROPS = 10;
	public const float DROP_DELAY = 0.15f;
	public const float DROP_FLIGHT_TIME = 0.6f;

	public GameObject waterDropPrefab;

	public void Feed(Vector3 from, int amount, Util.VoidCallback onDone)
	{
		Sequence feedSequence = DOTween.Sequence();
		// The drops are only visual. An amount of 25 gives 10 drops launched 0.15 s apart, the
		// last at 1.5 s, yet the full 25 is added to the goal.
		for (int i = 0; i < Mathf.Clamp(amount, 1, MAX_DROPS); i++)
		{
			feedSequence.AppendInterval(DROP_DELAY).AppendCallback(delegate
			{
				GameObject drop = ColdwildPoolManager.Create(waterDropPrefab, from, Quaternion.identity);
				drop.transform.DOMove(transform.position, DROP_FLIGHT_TIME).OnComplete(delegate
				{
					ColdwildPoolManager.Return(drop);
				});
			});
		}
		// This extra wait lets the last drop land before the goal is updated, e.g. 1.5 + 0.6 = 2.1
		// s for 10 drops.
		feedSequence.AppendInterval(DROP_FLIGHT_TIME).OnComplete(delegate
		{
			GameSession session = Profile.getInstance().activeSession;
			Wincondition condition = session.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.FEED_THE_MONSTER);
			if (condition != null)
			{
				condition.SetProgress(condition.progress + amount);
				if (condition.getRemainingProgress() <= 0)
				{
					(session.currentMap.islands[session.islandId].tiles[0] as FishGodTileStruct).stopMovement = true;
				}
				SingletonTemplate<ObserverEngine>.instance.SendGameMessage("objectives", new ObserverEngine.ObserverMessage("objrefresh"));
			}
			AchievementWrapper.Complete(AchievementWrapper.AType.FEED_FISH_GOD);
			MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.successSound);
			onDone();
		});
	}
}

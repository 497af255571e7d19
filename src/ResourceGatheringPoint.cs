/*
 * Runs a gathering session in which crew members walk a path to this point's waypoint, pause there
 * while effects play, pick up a crate, and bring it back to be added to a target container. One
 * StartGathering overload hands out a set number of randomly sized pieces of a single resource
 * type. The other takes one item per trip from a source container. Update sends out crew on a
 * timer, and GathererVisiting loads each empty-handed visitor. ReturnCrew unloads the crate and,
 * once no crew are out and nothing is left to gather, grants experience, clears the mode and fires
 * the done callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class ResourceGatheringPoint : MonoBehaviour
{
    /// <summary>
    /// None means no session is running; canGather checks for it, and GathererVisiting branches on
    /// the other two values.
    /// </summary>
    private enum GatherMode
    {
        None, NaturalResources, FirstIslandSweep
    }

    public delegate void OnDoneCallback();

    public Waypoint chopWaypoint;
    public GameObject resourcePrefab;
    public AudioClip[] gatheringSounds;
    public Color gatheringParticleColor;

    [HideInInspector]
    public bool gatheringEnabled = false;
    /// <summary>
    /// StartGathering presets this to the full interval, so the first crew member leaves on the
    /// first Update after a session starts.
    /// </summary>
    float timeSinceLastCrewSent = 0;
    const float INTERVAL_BETWEEN_CREW_ASSIGNMENTS = 3;
    /// <summary>
    /// Most crew allowed out at once. crewInUse counts those currently out; Update increments it
    /// and ReturnCrew decrements it.
    /// </summary>
    int assignedCrew = 0;
    int crewInUse = 0;
    CrewRenderer crewRenderer;
    List<Waypoint> crewPath;
    ResourceContainer preDefinedGatherContainer;
    GatherMode resourceGatheringMode = GatherMode.None;
    ResourceContainer targetContainer;
    string resourceType;
    /// <summary>
    /// Pieces still to send. It drops when a crew member is spawned, not when one returns, so it
    /// can reach zero while crew are still walking.
    /// </summary>
    int gatherAmount;
    int amountPerPieceMin;
    int amountPerPieceMax;
    OnDoneCallback onDoneCb;
    const float WAIT_INTERVAL = 2.5f;
    /// <summary>
    /// The three effect bursts are spaced a quarter of the hold-up apart, at 0, 0.625 and 1.25
    /// seconds into the 2.5-second wait.
    /// </summary>
    const float WAIT_INTERVAL_QUARTER = 2.5f / 4;

    private void Start()
    {
        // Crew reaching chopWaypoint call GathererVisiting through this callback.
        chopWaypoint.reachWaypointCallback = this.GathererVisiting;
    }

    bool canGather()
    {
        return (resourceGatheringMode != GatherMode.None && gatherAmount > 0);
    }

    void Update()
    {
        if (canGather())
        {
            // The timer resets only when someone is sent. While the crew limit is reached it keeps
            // counting, so a replacement leaves on the first Update after a return.
            if (timeSinceLastCrewSent > INTERVAL_BETWEEN_CREW_ASSIGNMENTS && crewInUse < assignedCrew)
            {
                timeSinceLastCrewSent = 0;
                crewInUse++;
                // ReturnCrew is passed as the callback the renderer gets for this human.
                crewRenderer.CreateHuman(crewPath, crewPath[0].transform.position, null, this.ReturnCrew);
                gatherAmount--;
            }
            else
            {
                timeSinceLastCrewSent += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Crew that arrive empty-handed are still pooled and still count toward ending the session.
    /// </summary>
    public void ReturnCrew(GameObject crewMan)
    {
        crewInUse--;
        Human human = crewMan.GetComponent<Human>();
        if (human != null)
        {
            Human.CarriedItem crateObj = human.TakeItem();
            if (crateObj != null)
            {
                GameObject flyingTextObj = ColdwildPoolManager.Create(EffectDirector.activeDirector.flyingTextPrefab, Camera.main.WorldToScreenPoint(crewMan.transform.position));//flying text
                flyingTextObj.GetComponent<FlyUpText>().Init("+" + crateObj.itemData.amount.ToString(), ResourceLoader.activeLoader.GetResource(crateObj.itemData.key).icon, false);
                flyingTextObj.transform.SetParent(EffectDirector.activeDirector.uiEffectHolder.transform);
                flyingTextObj.transform.localScale = Vector3.one * 2;

                // The carried amount is added with the resource's max stack size as the per-stack
                // limit.
                targetContainer.Add(crateObj.itemData.key, crateObj.itemData.amount, ResourceLoader.GetMaxStackSize(crateObj.itemData.key));
                MusicHolder.instance.PlayItemPlacedSound();
                ColdwildPoolManager.Return(crateObj.crateObject);
            }
        }
        ColdwildPoolManager.Return(crewMan);
        // Both conditions are needed, so the session ends only on the last returning crew member.
        // onDoneCb is called without a null check.
        if (crewInUse == 0 && !canGather())
        {
			Profile.getInstance().activeSession.captain.captainExp.GainExp(50);
            // Resetting the mode makes canGather false, which stops Update from spawning more
            // crew.
            resourceGatheringMode = GatherMode.None;
            onDoneCb();
        }
    }

    public void StartGathering(ResourceContainer _targetContainer, int _assignedCrew, CrewRenderer _crewRenderer, List<Waypoint> _crewPath,
     string _resourceType, int _gatherAmount, int _amountPerPieceMin, int _amountPerPieceMax, OnDoneCallback _onDoneCb)
    {
        timeSinceLastCrewSent = INTERVAL_BETWEEN_CREW_ASSIGNMENTS;
        //cache update information
        resourceType = _resourceType;
        amountPerPieceMax = _amountPerPieceMax;
        amountPerPieceMin = _amountPerPieceMin;
        onDoneCb = _onDoneCb;
        targetContainer = _targetContainer;

        //start session
        crewInUse = 0;
        gatheringEnabled = true;
        assignedCrew = _assignedCrew;
        crewRenderer = _crewRenderer;
        crewPath = _crewPath;
        gatherAmount = _gatherAmount;
        resourceGatheringMode = GatherMode.NaturalResources;
    }

    public void StartGathering(ResourceContainer _targetContainer, ResourceContainer _sourceContainer, int _assignedCrew, CrewRenderer _crewRenderer, List<Waypoint> _crewPath, OnDoneCallback _onDoneCb)
    {
        timeSinceLastCrewSent = INTERVAL_BETWEEN_CREW_ASSIGNMENTS;
        //cache update information
        onDoneCb = _onDoneCb;
        targetContainer = _targetContainer;

        //start session
        crewInUse = 0;
        gatheringEnabled = true;
        assignedCrew = _assignedCrew;
        crewRenderer = _crewRenderer;
        crewPath = _crewPath;
        // One trip is planned per item currently in the source, matching the one-item removal done
        // in GathererVisiting.
        gatherAmount = _sourceContainer.ItemAmount();
        preDefinedGatherContainer = _sourceContainer;
        resourceGatheringMode = GatherMode.FirstIslandSweep;
    }

    void PlayGatherEffect(GameObject worker)
    {
        // Particles and sound play only when at least one gathering clip is set.
        if (gatheringSounds.Length > 0)
        {
            EffectDirector.activeDirector.CreateResourceBurst(worker.transform.position, 1, this.gatheringParticleColor);
            MusicHandler.currentHandler.PlayAudio(gatheringSounds[UnityEngine.Random.Range(0, gatheringSounds.Length)], 1, 1, 0.5f, true);
        }
    }

    public void GathererVisiting(GameObject potentialGatherer)
    {
        if (gatheringEnabled)
        {
            Human worker = potentialGatherer.GetComponent<Human>();
            // A human who is already carrying an item is not given another one.
            if (worker != null && worker.carriedItem == null)
            {
                ColdwildPoolManager.Create(EffectDirector.activeDirector.thinkingPrefab, worker.transform.position + new Vector3(0, 10), Quaternion.identity);

                if (gatheringSounds.Length > 0)
                {
                    DOTween.Sequence()
                    .AppendCallback(() => { this.PlayGatherEffect(potentialGatherer); })
                    .AppendInterval(WAIT_INTERVAL_QUARTER)
                    .AppendCallback(() => { this.PlayGatherEffect(potentialGatherer); })
                    .AppendInterval(WAIT_INTERVAL_QUARTER)
                    .AppendCallback(() => { this.PlayGatherEffect(potentialGatherer); });
                }

                // The follower waits WAIT_INTERVAL seconds, then this callback creates the crate
                // and hands it to the human.
                worker.GetComponent<WaypointFollower>().HoldUp(WAIT_INTERVAL, (GameObject human) =>
                {
                    if (resourceGatheringMode == GatherMode.FirstIslandSweep)
                    {//if we sweeping the container, then pick up 1 by 1.
                        int randomIndex = preDefinedGatherContainer.GetRandomItemIndex();
                        // If the source is empty, the crew member leaves with nothing, and
                        // ReturnCrew then only pools it.
                        if (randomIndex != -1)
                        {
                            var preGatheredResource = preDefinedGatherContainer.RemoveAt(randomIndex, 1);
                            Human.CarriedItem itemToCarry = new Human.CarriedItem();
                            itemToCarry.crateObject = ColdwildPoolManager.Create(resourcePrefab, worker.transform.position + new Vector3(0, 3.5f), Quaternion.identity);
                            itemToCarry.itemData = preGatheredResource;
                            human.GetComponent<Human>().Take(itemToCarry);
                        }
                    }
                    else
                    {//give random
                        // Random.Range with integers excludes its upper bound, so the +1 makes the
                        // max reachable. For example, min 2 and max 4 yields 2, 3 or 4.
                        var randomResource = new ResourceContainer.StoredItem(resourceType, UnityEngine.Random.Range(amountPerPieceMin, amountPerPieceMax + 1));
                        Human.CarriedItem randomItemToPickUp = new Human.CarriedItem();
                        randomItemToPickUp.crateObject = ColdwildPoolManager.Create(resourcePrefab, worker.transform.position + new Vector3(0, 3.5f), Quaternion.identity);
                        randomItemToPickUp.itemData = randomResource;
                        human.GetComponent<Human>().Take(randomItemToPickUp);
                    }
                }
                );
            }
        }
    }
}

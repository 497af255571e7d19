/*
 * Spawns crew members, captains, customers and pack animals from prefabs through
 * ColdwildPoolManager. Each spawned object gets a draw order from one shared
 * SpriteOrderingGenerator. A non-null waypoint list starts the object's WaypointFollower with the
 * given last-waypoint callback; with null, the object stays where it was placed. CreateHuman can
 * also hand the new human a crate carrying a stored item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CrewRenderer : MonoBehaviour
{
    /// <summary>
    /// Shared by every Create method here, so all spawned figures take their draw orders from one
    /// sequence.
    /// </summary>
    public SpriteOrderingGenerator humanOrderingGenerator = new SpriteOrderingGenerator(3);
    public GameObject humanPrefab;
    public GameObject captainPrefab;
    public GameObject cratePrefab;
    public GameObject[] customerPrefabs;
    public GameObject[] packAnimalPrefabs;

    public GameObject CreateHuman(List<Waypoint> waypointsToFollow, Vector3 position, ResourceContainer.StoredItem carriedItem, WaypointFollower.OnLastWaypointCallback wptCallback)
    {
        GameObject newHumanGO = ColdwildPoolManager.Create(humanPrefab, position, Quaternion.identity);

        newHumanGO.GetComponent<Human>().SetDrawOrder(humanOrderingGenerator.RequestNewOrder());
        if(waypointsToFollow != null)
        {
            // The follower starts only when a path is given. With null, wptCallback is never
            // passed on.
            newHumanGO.GetComponent<WaypointFollower>().Init(waypointsToFollow, 80f, wptCallback);
        }

        if(carriedItem != null)
        {
            Human.CarriedItem newCarriedItem = new Human.CarriedItem();
            // The crate is spawned 3.5 units above the human and handed over through Take, paired
            // with the stored item data.
            newCarriedItem.crateObject = ColdwildPoolManager.Create(cratePrefab, position + new Vector3(0, 3.5f), Quaternion.identity);
            newCarriedItem.itemData = carriedItem;

            newHumanGO.GetComponent<Human>().Take(newCarriedItem);
        }

        return newHumanGO;
    }

    public GameObject CreateCaptain(Vector3 position, List<Waypoint> waypointsToFollow, WaypointFollower.OnLastWaypointCallback wptCallback)
    {
        GameObject newCaptainGO = ColdwildPoolManager.Create(captainPrefab, position, Quaternion.identity);

        newCaptainGO.GetComponent<Human>().SetDrawOrder(humanOrderingGenerator.RequestNewOrder());

        if (waypointsToFollow != null)
        {
            newCaptainGO.GetComponent<WaypointFollower>().Init(waypointsToFollow, 80f, wptCallback);
        }

        return newCaptainGO;
    }

    public GameObject CreateCustomer(List<Waypoint> waypointsToFollow, Vector3 position, WaypointFollower.OnLastWaypointCallback wptCallback)
    {
        // Integer Random.Range excludes the upper bound, so any prefab in the array can be chosen.
        // An empty array gives index 0 and the lookup throws.
        GameObject customerGO = ColdwildPoolManager.Create(customerPrefabs[UnityEngine.Random.Range(0, customerPrefabs.Length)], position, Quaternion.identity);

        customerGO.GetComponent<Human>().SetDrawOrder(humanOrderingGenerator.RequestNewOrder());
        if (waypointsToFollow != null)
        {
            // BasicAnimation is set in both branches: on for customers given a path, off for those
            // without one. The result therefore never depends on the object's earlier setting.
            customerGO.GetComponent<BasicAnimation>().enabled = true;
            customerGO.GetComponent<WaypointFollower>().Init(waypointsToFollow, 80f, wptCallback);
        } else
        {
            customerGO.GetComponent<BasicAnimation>().enabled = false;
        }

        return customerGO;
    }

    public GameObject CreatePackAnimal(Vector3 position)
    {
        // Pack animals get a draw order but no path or callback.
        GameObject packAnimalGO = ColdwildPoolManager.Create(packAnimalPrefabs[UnityEngine.Random.Range(0, packAnimalPrefabs.Length)], position, Quaternion.identity);
        packAnimalGO.GetComponent<Human>().SetDrawOrder(humanOrderingGenerator.RequestNewOrder());
        return packAnimalGO;
    }
}

/*
 * Builds a lookup of resource definitions keyed by name from the inspector-filled defaultResources
 * array, loading each icon sprite from Resources under icons/resources. The loader is published as
 * the static activeLoader once loading is done, and stack-size queries read from that lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceLoader : MonoBehaviour
{

    public Resource[] defaultResources;

    public static ResourceLoader activeLoader;

    [System.Serializable]
    public class Resource
    {
        public string resourceName;
        public string resourceIconPath;
        public int maxStackSize;
        public int basePriceBronzeCoins;
        public Sprite icon;
    }

    


    public Dictionary<string,Resource> resourceDictionary;
    public void InitResource(Resource r)
    {
        r.icon = Resources.Load<Sprite>("icons/resources/" + r.resourceIconPath);
        // A failed load leaves icon null and only logs it.
        if (r.icon == null)
        {
            Debug.Log("Failed to load resource:" + r.resourceIconPath);
        }
    }

    List<Resource> possibleResources;

    public void InitResources()
    {


        //Load up resource database
        possibleResources = new List<Resource>();
        resourceDictionary = new Dictionary<string, Resource>();

        for (int i = 0; i < defaultResources.Length; i++)
        {
            InitResource(defaultResources[i]);
            // Dictionary.Add throws on a repeated name, so every resourceName must be unique.
            resourceDictionary.Add(defaultResources[i].resourceName, defaultResources[i]);
        }

    }

    private void Awake()
    {
        InitResources();
        activeLoader = this;
    }

    /// <summary>
    /// The indexer throws for an unknown key; GetStackSize checks the key first instead.
    /// </summary>
    public Resource GetResource(string key)
    {
        return resourceDictionary[key];
    }

    public static int GetMaxStackSize(string key)
    {
        // Returns 0 while no loader has run Awake yet.
        if (activeLoader != null)
        {
            return activeLoader.GetStackSize(key);
        }
        return 0;
    }

    public int GetStackSize(string key)
    {
        if (resourceDictionary.ContainsKey(key))
        {
            return resourceDictionary[key].maxStackSize;
        }
        // An unknown key falls back to a stack size of 999.
        return 999;
    }
}

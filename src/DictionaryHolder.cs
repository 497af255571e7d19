/*
 * Maps island types to ambient audio clips set in the inspector. HasLoop reports whether any entry
 * matches an island type. GetRandomClip picks a random clip from the first matching entry, or
 * returns null when none matches.
 */
using UnityEngine;

public class DictionaryHolder : MonoBehaviour
{
    [System.Serializable]
    public class LoopType
    {
        public IslandMapStruct.IslandType island;
        public AudioClip[] clips;
    }
    public LoopType[] AMBIENT_LOOPS;

    public bool HasLoop(IslandMapStruct.IslandType islandType)
    {
        for (int i = 0; i < AMBIENT_LOOPS.Length; i++)
        {
            if (AMBIENT_LOOPS[i].island == islandType)
            {
                return true;
            }
        }
        return false;
    }

    public AudioClip GetRandomClip(IslandMapStruct.IslandType islandType)
    {
        for (int i = 0; i < AMBIENT_LOOPS.Length; i++)
        {
            if (AMBIENT_LOOPS[i].island == islandType)
            {
                // Only the first entry for an island type is used. An entry with an empty clips
                // array gives index 0 and the lookup throws.
                return AMBIENT_LOOPS[i].clips[Random.Range(0, AMBIENT_LOOPS[i].clips.Length)];
            }
        }
        return null;
    }
}

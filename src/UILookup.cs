/*
 * Scene-wide holder of shared UI assets set in the inspector; Awake puts the latest instance in
 * the static field for lookup. GetSpecialItemSprite scans the flag table in order and returns the
 * first matching sprite, or null when no entry matches.
 */
using UnityEngine;

public class UILookup : MonoBehaviour
{
    public static UILookup instance;

    /// <summary>
    /// Serializable so the flag–sprite pairs can be edited as an array in the inspector.
    /// </summary>
    [System.Serializable]
    public class SpecialItemSprite
    {
        public string flag;
        public Sprite sprite;
    }

    public GameObject glowPrefab;
    public Texture2D customMouseCursor;
    public Sprite goldCoinResource;
    public Sprite ticketResource;
    public Sprite[] daySprites;
    public Sprite[] caravanSprites;
    public Color[] caravanColors;
    public Sprite sheetSpriteGiants;
    public Sprite sheetSpriteStatues3;
    public Sprite sheetSpriteFourthStatue;
    public Sprite sheetBotanical;
    public SpecialItemSprite[] specialItemSprites;

    void Awake()
    {
        instance = this;
    }

    public Sprite GetSpecialItemSprite(string flag)
    {
        // When several entries share a flag, the earliest one wins.
        for (int i = 0; i < specialItemSprites.Length; i++)
        {
            if (specialItemSprites[i].flag == flag)
            {
                return specialItemSprites[i].sprite;
            }
        }
        return null;
    }
}

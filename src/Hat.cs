/*
 * Picks a random hat sprite on Awake and lets callers set its draw order.
 */
using UnityEngine;

public class Hat : MonoBehaviour {
    public SpriteRenderer sr;
    public Sprite[] possibleSprites;
    public float noHatChance = 0.25f;
    public bool alwaysHasAHat = false;

    private void Awake() {
        this.sr = this.GetComponent<SpriteRenderer>();
        // With the default noHatChance of 0.25, a roll above 0.25 (about 75% of the time) picks a
        // sprite, and alwaysHasAHat skips the roll. The integer Range excludes its upper bound, so
        // the index stays in range.
        if(this.alwaysHasAHat || UnityEngine.Random.Range(0f, 1f) > this.noHatChance) {
            this.sr.sprite = this.possibleSprites[UnityEngine.Random.Range(0, this.possibleSprites.Length)];
        } else {
            this.sr.sprite = null;
        }
    }

    public void SetDrawOrder(int order, int sortingLayerID) {
        // Fetches the renderer when this is called before Awake has run.
        if(this.sr == null) {
            this.sr = this.GetComponent<SpriteRenderer>();
        }
        this.sr.sortingOrder = order;
        this.sr.sortingLayerID = sortingLayerID;
    }
}

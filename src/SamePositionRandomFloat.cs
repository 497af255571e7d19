/*
 * Each frame moves a base point toward its target at a fixed speed and adds a sine offset on the
 * local y axis, so floating and base movement combine.
 */
using UnityEngine;

//floats up and down around its base position; the base position can be moved relative to where it started
public class SamePositionRandomFloat : MonoBehaviour
{
    public float floatDistance = 5f;
    public float floatSpeed = 1f;

    private Vector3 originalBasePos;
    private Vector3 basePos;
    private Vector3 targetBasePos;
    private float baseMoveSpeed;
    private float phase;

    void Awake()
    {
        originalBasePos = transform.localPosition;
        basePos = originalBasePos;
        targetBasePos = originalBasePos;
        // A random starting phase keeps several floating objects from bobbing in step.
        phase = Random.Range(0f, Mathf.PI * 2f);
    }

    void Update()
    {
        basePos = Vector3.MoveTowards(basePos, targetBasePos, baseMoveSpeed * Time.deltaTime);
        transform.localPosition = basePos + new Vector3(0f, Mathf.Sin(Time.time * floatSpeed + phase) * floatDistance, 0f);
    }

    public void AdjustBasePosBy(float x, float y, float time)
    {
        // The target is relative to the starting position, not the current one, so repeated calls
        // don't add up.
        targetBasePos = originalBasePos + new Vector3(x, y, 0f);
        // Speed is chosen so the base arrives after time seconds, e.g. a distance of 5 over 2
        // seconds gives 2.5 per second; a time of zero or less makes it jump there on the next
        // Update.
        baseMoveSpeed = time > 0f ? Vector3.Distance(basePos, targetBasePos) / time : float.MaxValue;
    }
}

/*
 * Pulses the object's uniform scale between scaleMin and scaleMin + scaleDiff, peaking every
 * π/speedMultiplier seconds via the absolute sine; the phase restarts on each enable.
 */
using UnityEngine;

public class AutoScaler : MonoBehaviour
{
	public float scaleMin;
	public float scaleDiff;
	public float speedMultiplier = 1;
	private float t;

    private void OnEnable()
    {
        t = 0;
    }

    void Update()
	{
		t += Time.deltaTime;
		transform.localScale = Vector3.one * (scaleMin + (Mathf.Abs(Mathf.Sin(t * speedMultiplier)) * scaleDiff));
	}
}

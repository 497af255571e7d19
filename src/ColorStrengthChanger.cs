/*
 * Pulses a shader float on the Image's own material between strengthMin and strengthMin +
 * strengthDiff, capped at 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorStrengthChanger : MonoBehaviour
{
	public float strengthMin;

	public float strengthDiff;

	public Image target;

	public float speedMultiplier = 1f;

	private bool materialApplied;

	private float t;

	private void OnEnable()
	{
		if (!materialApplied)
		{
			// The material is copied once, so other images sharing it are not changed.
			target.material = new Material(target.material);
			materialApplied = true;
		}
		t = 0f;
	}

	private void Update()
	{
		t += Time.deltaTime;
		target.material.SetFloat("_OneColorStrength", Mathf.Min(strengthMin + Mathf.Abs(Mathf.Sin(t * speedMultiplier)) * strengthDiff, 1f));
	}
}

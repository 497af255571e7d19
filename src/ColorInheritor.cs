/*
 * Copies the parent renderer's color to the main renderer on the first frame and then about once a
 * second.
 */
using UnityEngine;

public class ColorInheritor : MonoBehaviour
{
	public SpriteRenderer mainRenderer;

	public SpriteRenderer parentRenderer;

	private float lastCheck = -2f;

	private void Update()
	{
		lastCheck -= Time.deltaTime;
		if (lastCheck < -1f)
		{
			lastCheck = 0f;
			mainRenderer.color = parentRenderer.color;
		}
	}
}

/*
 * Steps through animationParts on the first of a SpriteRenderer, UI Image or RawImage found on the
 * object, in that order. It advances a frame whenever more than animTime seconds have passed. On
 * enable it starts at the first frame, or at a random frame and phase when shuffle is set. After
 * the last frame, returnOnFinish hands the object back to the pool ahead of any looping. Otherwise
 * it loops, or it can deactivate the object or component and raise onAnimationDone.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BasicAnimation : MonoBehaviour
{
	private enum Mode { NONE, RENDERER, IMAGE, RAWIMAGE }
	private Mode currentMode;
	public float animTime;
	private int index;
	private float time;
	private SpriteRenderer spriteRenderer;
	public bool loop = true;
	private Image uirenderer;
	private RawImage rawrenderer;
	public Sprite[] animationParts;
	public bool shuffle;
	public bool returnOnFinish = true;
	public UnityEvent onAnimationDone;
	public bool disableGameObjectOnFinish;
	public bool disableComponentOnFinish;

	void OnEnable()
	{
		// The renderer lookup runs only while no SpriteRenderer is cached; once one is found, it
		// is reused on later enables.
		if (spriteRenderer == null)
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				currentMode = Mode.RENDERER;
			}
		}
		if (spriteRenderer == null)
		{
			uirenderer = GetComponent<Image>();
			if (uirenderer != null)
			{
				currentMode = Mode.IMAGE;
			}
		}
		if (spriteRenderer == null && uirenderer == null)
		{
			rawrenderer = GetComponent<RawImage>();
			if (rawrenderer != null)
			{
				currentMode = Mode.RAWIMAGE;
			}
		}
        if (shuffle)
        {
            index = Random.Range(0, animationParts.Length);
            // A random phase keeps shuffled copies from switching frames in step.
            time = Random.Range(0f, animTime * 1);
        }
        else
        {
            index = 0;
            time = 0;
        }

		// animationParts needs at least one sprite, or this index is out of range.
		SetSprite(animationParts[index]);
	}

	public void SetSprite(Sprite currentSprite)
	{
		switch (currentMode)
		{
			case Mode.RAWIMAGE:
				{
					// A RawImage receives the sprite's whole texture, so a sprite cut from an
					// atlas shows the full sheet.
					rawrenderer.texture = currentSprite.texture;
				}
				break;
			case Mode.IMAGE:
				{
					uirenderer.sprite = currentSprite;
				}
				break;

			case Mode.RENDERER:
				{
					spriteRenderer.sprite = currentSprite;
				}
				break;
		}
	}

	// Update is called once per frame
	void Update()
	{
		time += Time.deltaTime;
		if (time > animTime)
		{
			time = 0;
			index++;
			if (animationParts.Length <= index)
			{
                if (returnOnFinish)
                {
                    ColdwildPoolManager.Return(this.gameObject);
                    return;
                }
				if (loop)
				{
					index = 0;
					SetSprite(animationParts[index]);
				}
				else
				{
					// When neither disable flag is set, the index keeps rising past the end, and
					// this branch runs again every animTime, invoking onAnimationDone each time.
					if(disableGameObjectOnFinish)
					{
						gameObject.SetActive(false);
					}
					if(disableComponentOnFinish)
					{
						enabled = false;
					}
					if(onAnimationDone != null)
					{
						onAnimationDone.Invoke();
					}
				}
			}
			else
			{
				SetSprite(animationParts[index]);
			}
		}
	}

	public void SetIndex(int idx)
	{
		// Only the index changes; the sprite updates on the next advance, which shows frame idx +
		// 1.
		index = idx;
	}

	public void Restart()
	{
		gameObject.SetActive(true);
		index = 0;
		time = 0;
		SetSprite(animationParts[index]);
	}

	public void Stop()
	{
		// Parking the index at the end makes the next advance take the finished branch, which
		// returns the object to the pool when returnOnFinish is set.
		index = animationParts.Length;
		SetSprite(animationParts[0]);
	}

	public int GetIndex()
	{
		return index;
	}

}

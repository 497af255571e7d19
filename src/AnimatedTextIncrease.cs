/*
 * Animates an integer shown in a TextMeshPro label toward a target over fillTime seconds, eased
 * with SmoothStep. SetValue jumps straight to a value, and its two-argument form stores a
 * callback. AddValue starts a run from the number now shown toward the raised target. Update
 * counts the timer down each frame; when it runs out, Update writes the final value and fires the
 * stored callback once.
 */
using UnityEngine;
using TMPro;

public class AnimatedTextIncrease : MonoBehaviour
{

	private string prefix = string.Empty;

	public float fillTime = 0.25f;
	private int currentVal;
	private int initialVal;
	private int finalVal;

    public bool unscaledTime = false;

	public TextMeshProUGUI text;
	private float lastTime;

	public delegate void OnDoneCallback();
	private OnDoneCallback cb;

    public void SetPrefix(string _prefix, bool _unscaledTime)
    {
        prefix = _prefix;
        unscaledTime = _unscaledTime;
    }

	void Update()
	{
		if(lastTime > 0)
		{
            if (unscaledTime)
            {
                lastTime -= Time.unscaledDeltaTime;
            }
            else
            {
                lastTime -= Time.deltaTime;
            }
		
			if(lastTime <= 0)
			{
				currentVal = finalVal;
				RefreshText();
				if(cb != null)
				{
					cb();
					cb = null;
				}
			}
			else
			{
				// lastTime/fillTime falls from 1 to 0, so the value eases from initialVal to
				// finalVal; going from 0 to 100 with half the time left shows 50, and the cast
				// truncates toward zero.
				currentVal = (int)Mathf.SmoothStep(finalVal, initialVal, (lastTime / fillTime));
				RefreshText();
			}
		}
	}

	private void RefreshText()
	{
		// A non-empty prefix is used as a format string with the value as argument {0}.
		if (prefix == string.Empty)
		{
			text.text = currentVal.ToString ();
		}
		else
		{
			text.text = string.Format (prefix, currentVal);
		}
	}

	public void SetValue(int val)
	{
		currentVal = val;
		finalVal = val;
		initialVal = val;
		
		RefreshText();
	}

	public void SetValue(int val, OnDoneCallback onDoneCb)
	{
		SetValue(val);
		cb = onDoneCb;
	}

	public void AddValue(int val)
	{
		// Taking initialVal from the shown value lets a second AddValue during a run continue
		// smoothly toward the summed target.
		lastTime = fillTime;
		finalVal += val;
		initialVal = currentVal;
	}
}

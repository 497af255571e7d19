/*
 * Animates a decorative chicken that bobs up and down and walks back and forth around its starting
 * position. Animation end callbacks switch between clips: a walk repeats until the chicken is more
 * than 20 units from its start, then the matching turn runs and the next walk goes the other way.
 * Update moves it 10 units per second toward the enabled walk clip's direction.
 */
using System;
using UnityEngine;

public class ChickenCharacter : MonoBehaviour
{
	public bool canWalk = true;

	public SpriteRenderer sr;

	public Vector2 startingLocalPos;

	public BasicAnimation leftWalk;

	public BasicAnimation turnRight;

	public BasicAnimation rightWalk;

	public BasicAnimation turnLeft;

	public BasicAnimation guzka;

	public BasicAnimation idle;

	private void Awake()
	{
		// Range(0, 2) yields 0 or 1, so the starting direction is a coin flip.
		if (this.canWalk)
		{
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				leftWalk.enabled = true;
			}
			else
			{
				rightWalk.enabled = true;
			}
		}
	}

	public void Init(SpriteRenderer parent)
	{
		sr.sortingLayerID = parent.sortingLayerID;
		// One sorting order below the parent, so it draws behind the parent sprite.
		sr.sortingOrder = parent.sortingOrder - 1;
		base.transform.localPosition = startingLocalPos;
	}

	private void Update()
	{
		if (this.canWalk)
		{
			// y = start y + sin(2t), which swings between start y - 1 and start y + 1.
			base.transform.localPosition = new Vector3(base.transform.localPosition.x, startingLocalPos.y + 1f * Mathf.Sin(Time.realtimeSinceStartup * 2f), base.transform.localPosition.z);
			if (leftWalk != null && leftWalk.enabled)
			{
				base.transform.localPosition = new Vector3(base.transform.localPosition.x - 10f * Time.deltaTime, base.transform.localPosition.y, base.transform.localPosition.z);
			}
			else if (rightWalk != null && rightWalk.enabled)
			{
				base.transform.localPosition = new Vector3(base.transform.localPosition.x + 10f * Time.deltaTime, base.transform.localPosition.y, base.transform.localPosition.z);
			}
		}
	}

	public void doneLeftAnim()
	{
		if (base.transform.localPosition.x < startingLocalPos.x - 20f)
		{
			leftWalk.enabled = false;
			turnRight.enabled = true;
		}
		else
		{
			leftWalk.enabled = true;
		}
	}

	public void doneTurnAnim()
	{
		if (turnRight.enabled)
		{
			turnRight.enabled = false;
			rightWalk.enabled = true;
		}
		else
		{
			turnLeft.enabled = false;
			leftWalk.enabled = true;
		}
	}

	public void doneRightAnim()
	{
		if (base.transform.localPosition.x > startingLocalPos.x + 20f)
		{
			rightWalk.enabled = false;
			turnLeft.enabled = true;
		}
		else
		{
			rightWalk.enabled = true;
		}
	}

	public void idleDone()
	{
		// Range(0, 4) yields 0 to 3, so the guzka clip plays about one time in four.
		if (UnityEngine.Random.Range(0, 4) == 0)
		{
			idle.enabled = false;
			guzka.enabled = true;
		}
		else
		{
			guzka.enabled = false;
			idle.enabled = true;
		}
	}
}

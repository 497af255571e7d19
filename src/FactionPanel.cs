/*
 * Displays a reputation gain for a set time from the last panel that woke, which hides itself on
 * Awake. Show fills the texts, reveals the new-rank mark, and brings the panel to the front.
 * Update counts down on unscaled time, so the panel also expires while the game is paused, and it
 * can keep re-raising the panel above siblings that are added later.
 */
using TMPro;
using UnityEngine;

// Shows a reputation gain for a while: the faction rank text, the points gained and whether a new rank was reached
public class FactionPanel : MonoBehaviour
{
	public static FactionPanel activeFactionPanel;

	public TextMeshProUGUI header;
	public TextMeshProUGUI amountText;
	public TextMeshProUGUI scoreText;
	public GameObject newRankIndicator;

	private float timeLeft;
	private bool keepOnTop;

	private void Awake()
	{
		activeFactionPanel = this;
		gameObject.SetActive(false);
	}

	public void Show(string text, float duration, FactionRelationship.Faction.ReputationIncreaseResult result, bool continuousUpdatePosition = false)
	{
		gameObject.SetActive(true);
		header.text = text;
		// The amount is always shown with a plus sign; a negative amount would read as "+-5".
		amountText.text = "+" + result.amount;
		scoreText.text = result.scoreBefore + " > " + result.scoreAfter;
		newRankIndicator.SetActive(result.reachedNewRep);
		timeLeft = duration;
		keepOnTop = continuousUpdatePosition;
		transform.SetAsLastSibling();
	}

	private void Update()
	{
		if (keepOnTop)
		{
			transform.SetAsLastSibling();
		}
		timeLeft -= Time.unscaledDeltaTime;
		if (timeLeft <= 0f)
		{
			gameObject.SetActive(false);
		}
	}
}

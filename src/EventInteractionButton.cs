using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The hold-to-interact prompt of a map event: names the action and fills up while it is held
public class EventInteractionButton : MonoBehaviour
{
	public TextMeshProUGUI actionText;
	public Image progressFill;
	public Button button;

	private MapRandomEvent mapEvent;

	public void Init(MapRandomEvent _mapEvent, bool interactable)
	{
		mapEvent = _mapEvent;
		actionText.text = TranslationHandler.Translate(mapEvent.GetInteractionName());
		button.interactable = interactable;
		SetProgress(0f);
	}

	public void SetProgress(float progress)
	{
		progressFill.fillAmount = Mathf.Clamp01(progress);
	}
}

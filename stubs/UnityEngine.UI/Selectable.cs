// Stand-in for Unity's UI module: the selectable controls (Selectable, Button, Toggle, Slider); setting a value calls its listeners.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public struct SpriteState
	{
		public Sprite pressedSprite;

		public Sprite disabledSprite;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;

		private Graphic graphic;

		/// <summary>The Graphic it tints or swaps; as when added in the editor, the Graphic on the same object unless set.</summary>
		public Graphic targetGraphic
		{
			get { return graphic ?? (graphic = GetComponent<Graphic>()); }
			set { graphic = value; }
		}

		public SpriteState spriteState;

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}

		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();

		private bool value;

		public bool isOn
		{
			get { return value; }
			set
			{
				if (this.value == value) return;
				this.value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float>
		{
		}

		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue;

		public float maxValue = 1f;

		public bool wholeNumbers;

		private float current;

		public float value
		{
			get { return current; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) v = Mathf.Round(v);
				if (current == v) return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}

// Stand-in for Unity's UI module: UnityEngine.EventSystems, the event system with its selection, event data, EventTrigger and handler interfaces.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
	}

	public class EventSystem : UIBehaviour
	{
		/// <summary>The event system in use; the start program (host/) or tests set it.</summary>
		public static EventSystem current;

		public GameObject currentSelectedGameObject { get; private set; }

		private void OnEnable()
		{
			current = this;
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			if (currentSelectedGameObject == selected) return;
			BaseEventData data = new BaseEventData(this);
			if (currentSelectedGameObject != null)
			{
				// Handlers on disabled components are called too in this stub; Unity's
				// ExecuteEvents sends only to behaviours that are active and enabled.
				foreach (IDeselectHandler h in currentSelectedGameObject.GetComponents<IDeselectHandler>()) h.OnDeselect(data);
			}
			currentSelectedGameObject = selected;
			if (selected != null)
			{
				foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>()) h.OnSelect(data);
			}
		}

		/// <summary>Nothing is drawn, so a ray hits nothing.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left,
			Right,
			Middle
		}

		public int pointerId;

		public Vector2 position;

		public Vector2 pressPosition;

		public InputButton button;

		public RaycastResult pointerCurrentRaycast;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	/// <summary>
	/// Fewer members than Unity's EventTriggerType and in another order: PointerClick is 2 here but
	/// 4 in Unity, so stored numbers do not match.
	/// </summary>
	public enum EventTriggerType
	{
		PointerEnter,
		PointerExit,
		PointerClick,
		PointerDown,
		PointerUp,
		Select,
		Deselect
	}

	/// <summary>Calls the callbacks of its entries for the events sent to it.</summary>
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
	{
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[System.Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;

			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		private void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry entry in triggers.ToArray())
			{
				if (entry.eventID == id) entry.callback.Invoke(eventData);
			}
		}

		public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);

		public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);

		public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);

		public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);

		public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);

		public virtual void OnSelect(BaseEventData eventData) => Execute(EventTriggerType.Select, eventData);

		public virtual void OnDeselect(BaseEventData eventData) => Execute(EventTriggerType.Deselect, eventData);
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface ISelectHandler : IEventSystemHandler
	{
		void OnSelect(BaseEventData eventData);
	}

	public interface IDeselectHandler : IEventSystemHandler
	{
		void OnDeselect(BaseEventData eventData);
	}
}

// Stand-in for the Unity engine: the UI event system types. There is no pointer here, so no event is raised;
// the types keep their state.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour {
		internal override bool NeedsRectTransform { get { return true; } }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour {
		internal override bool NeedsRectTransform { get { return false; } }
		public int pixelDragThreshold { get; set; } = 10;
	}

	public class BaseEventData { }
	public class PointerEventData : BaseEventData { }

	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

	public enum EventTriggerType { PointerUp, EndDrag }

	// Keeps the entries a caller adds; with no pointer, none is ever called.
	public class EventTrigger : MonoBehaviour {
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry {
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}
		List<Entry> entries;
		public List<Entry> triggers { get { return entries ?? (entries = new List<Entry>()); } set { entries = value; } }
	}
}

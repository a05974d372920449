// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events, UnityEditor.Events) and Analytics
// (UnityEngine.Analytics). UI keeps state only; a Button's click does nothing while it is not interactable
// or not active in the hierarchy. Analytics events are recorded, not sent.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>Persistent calls (target and method name, as a scene stores them) follow Instantiate into the clone; runtime listeners do not.</summary>
	[Serializable]
	public class UnityEvent
	{
		public List<Object> persistentTargets = new List<Object>();
		public List<string> persistentMethods = new List<string>();
		[NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { (listeners ?? (listeners = new List<UnityAction>())).Add(call); }
		public void RemoveListener(UnityAction call) { listeners?.Remove(call); }
		public void RemoveAllListeners() { listeners?.Clear(); }

		public void Invoke()
		{
			for (int i = 0; i < persistentTargets.Count; i++)
				if (persistentTargets[i] is MonoBehaviour target && target) Engine.Call(target, persistentMethods[i], null);
			if (listeners != null) foreach (UnityAction call in listeners.ToArray()) call();
		}
	}
}

namespace UnityEditor.Events
{
	public static class UnityEventTools
	{
		/// <summary>What the editor does when a handler is wired to an event in the scene.</summary>
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
		{
			unityEvent.persistentTargets.Add((UnityEngine.Object)call.Target);
			unityEvent.persistentMethods.Add(call.Method.Name);
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// <summary>A player's tap; true when it did anything.</summary>
		public bool Click()
		{
			if (!interactable || !isActiveAndEnabled) return false;
			onClick.Invoke();
			return true;
		}
	}

	public class Slider : Selectable
	{
		public float value;
	}

	public class ScrollRect : Behaviour
	{
		public RectTransform content;
		public float horizontalNormalizedPosition;
	}

	public class GridLayoutGroup : Behaviour { }
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			return AnalyticsResult.Ok;
		}
	}
}

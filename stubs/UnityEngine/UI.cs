// Stand-in for the game engine's UI, events and event system (UnityEngine.UI, .Events,
// .EventSystems): graphics keep their text, sprite and colour; buttons call their listeners when
// the host clicks them. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction a) { listeners.Add(a); }
		public void Invoke() { foreach (var a in listeners.ToArray()) a(); }
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		static EventSystem shared;
		public static EventSystem current => shared ?? (shared = new GameObject("EventSystem").AddComponent<EventSystem>());
		public GameObject currentSelectedGameObject { get; set; }
	}
}

namespace UnityEngine
{
	public enum TextAlignment { Left, Center, Right }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
		public void SetNativeSize() { }
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		/// <summary>About half the font size a character, as a proportional font lays it out.</summary>
		public float preferredWidth => (text ?? "").Length * fontSize * 0.5f;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>What a tap on the button does: its listeners run when it is active and interactable.</summary>
		public bool Press()
		{
			if (!isActiveAndEnabled || !interactable) return false;
			onClick.Invoke();
			return true;
		}
	}

	public class Mask : MonoBehaviour
	{
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Shadow : MonoBehaviour
	{
		public Color effectColor = Color.black;
	}

	public class Outline : Shadow { }
}

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		/// <summary>Screen point of a world point; with no camera the world point is already in pixels.</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>Named by a using directive of the game; nothing in it is called.</summary>
	public static class SceneManager { }
}

// Stand-in for the game engine's cameras, renderers, sprites, particles and animator
// (UnityEngine): they keep their state; nothing is drawn. The animator plays a clip table that the
// host gives, as the engine's animation files would: states, transitions and timed events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Vector2 pivot = new Vector2(50, 50);
		public Rect textureRect = new Rect(0, 0, 100, 100);
		static readonly Dictionary<string, Sprite> blanks = new Dictionary<string, Sprite>();
		/// <summary>A blank placeholder named after its path.</summary>
		public static Sprite Blank(string path)
		{
			if (!blanks.TryGetValue(path, out var s)) blanks[path] = s = new Sprite { name = path.Substring(path.LastIndexOf('/') + 1) };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void SetColor(string name, Color c) { colors[name] = c; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material materialValue;
		public Material material { get { return materialValue ?? (materialValue = new Material()); } set { materialValue = value; } }
		/// <summary>Seen by a camera: the object's position is inside the main camera's view.</summary>
		public bool isVisible
		{
			get
			{
				var cam = Camera.main;
				if (cam == null || !enabled || !gameObject.activeInHierarchy) return false;
				Vector3 v = cam.WorldToViewportPoint(transform.position);
				return v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public float startWidth, endWidth;
		public Color startColor = Color.white, endColor = Color.white;
		Vector3[] positions = new Vector3[2];
		public int positionCount { get { return positions.Length; } set { Array.Resize(ref positions, value); } }
		public void SetVertexCount(int n) { positionCount = n; }
		public void SetPosition(int i, Vector3 p) { positions[i] = p; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class TrailRenderer : Renderer
	{
		public float time;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float aspect => (float)Screen.width / Screen.height;
		public static Camera main => UnityEngine.Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? UnityEngine.Object.FindObjectOfType<Camera>();
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2 * orthographicSize, c.z + v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
	}

	/// <summary>
	/// One state of a clip table: its length, the events it sends, the state after it, and the
	/// children it shows or hides, as a clip's active curves do.
	/// </summary>
	public class AnimatorState
	{
		public string name;
		public float length;
		public string next;
		public List<(float time, string message)> events = new List<(float, string)>();
		public readonly Dictionary<string, bool> active = new Dictionary<string, bool>();
		public AnimatorState(string name, float length = 0f, string next = null) { this.name = name; this.length = length; this.next = next; }
		public AnimatorState On(float time, string message) { events.Add((time, message)); return this; }
		public AnimatorState Shows(string child, bool value = true) { active[child] = value; return this; }
	}

	/// <summary>
	/// The data of an animation controller: states, and transitions taken when a trigger is set or
	/// a bool takes a value (from a state, or from any state when from is null).
	/// </summary>
	public class AnimatorController
	{
		public string entry;
		public readonly Dictionary<string, AnimatorState> states = new Dictionary<string, AnimatorState>();
		public readonly List<(string from, string parameter, bool value, string to)> transitions = new List<(string, string, bool, string)>();
		public AnimatorController(string entry) { this.entry = entry; State(entry); }
		public AnimatorState State(string name, float length = 0f, string next = null)
		{
			if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimatorState(name, length, next);
			else { s.length = length; s.next = next; }
			return s;
		}
		public readonly List<(string from, string parameter, float threshold, bool above, string to)> floatTransitions = new List<(string, string, float, bool, string)>();
		public AnimatorController When(string parameter, string to, string from = null, bool value = true)
		{
			transitions.Add((from, parameter, value, to));
			if (!states.ContainsKey(to)) State(to);
			return this;
		}
		/// <summary>A transition from a state taken when a float is above (or below) a threshold.</summary>
		public AnimatorController When(string parameter, bool above, float threshold, string to, string from)
		{
			floatTransitions.Add((from, parameter, threshold, above, to));
			if (!states.ContainsKey(to)) State(to);
			return this;
		}
	}

	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) => state == name;
	}

	public class Animator : Behaviour
	{
		public AnimatorController controller;
		public float speed = 1f;
		public AnimatorUpdateMode updateMode;
		readonly HashSet<string> triggers = new HashSet<string>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		string state;
		float stateTime;
		int nextEvent;

		internal void Restart()
		{
			triggers.Clear();
			bools.Clear();
			floats.Clear();
			Enter(controller?.entry);
		}
		void Enter(string s)
		{
			state = s;
			stateTime = 0;
			nextEvent = 0;
			if (s == null || !controller.states.TryGetValue(s, out var clip)) return;
			foreach (var child in clip.active)
				transform.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.gameObject.name == child.Key)?.gameObject.SetActive(child.Value);
		}

		/// <summary>Kept until the animator's next update takes it, as the engine does.</summary>
		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
		public void SetBool(string name, bool value) { bools[name] = value; Transitions(); }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state };

		void Transitions()
		{
			if (controller == null || !isActiveAndEnabled) return;
			foreach (var t in controller.transitions)
			{
				if (t.from != null && t.from != state) continue;
				bool trigger = triggers.Contains(t.parameter);
				if (!trigger && !(t.from != null && bools.TryGetValue(t.parameter, out var b) && b == t.value)) continue;
				triggers.Remove(t.parameter);
				Enter(t.to);
				return;
			}
			foreach (var t in controller.floatTransitions)
			{
				if (t.from != state || !floats.TryGetValue(t.parameter, out var f) || (f > t.threshold) != t.above) continue;
				Enter(t.to);
				return;
			}
		}

		/// <summary>Advances the clip: sends its events as their times pass, then enters the next state.</summary>
		internal void Tick() => Update(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);

		/// <summary>Steps the clip by hand by this much time.</summary>
		public void Update(float deltaTime)
		{
			if (controller == null || state == null) return;
			Transitions();
			stateTime += deltaTime * speed;
			for (int guard = 0; guard < 8 && controller.states.TryGetValue(state, out var s); guard++)
			{
				string at = state;
				while (nextEvent < s.events.Count && s.events[nextEvent].time <= stateTime)
				{
					Host.Send(gameObject, s.events[nextEvent++].message);
					if (state != at || !isActiveAndEnabled) return;
				}
				if (s.next == null || stateTime < s.length) return;
				float rest = stateTime - s.length;
				Enter(s.next);
				stateTime = rest;
			}
		}
	}
}

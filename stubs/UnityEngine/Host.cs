// Stand-in for the game engine's player loop (UnityEngine): frames of 1/60 s, Awake/OnEnable/
// Start/FixedUpdate/Update/coroutines/LateUpdate/OnDestroy found by name, scene loading from the
// scenes the host registers, Resources from its prefabs, Time, Input, Application and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// What the engine does between the game's scripts. The host example registers scenes and
	/// prefabs here and runs frames; nothing here draws.
	/// </summary>
	public static class Host
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<(float time, Object obj)> delayedDestroy = new List<(float, Object)>();
		internal static readonly List<Action> later = new List<Action>();
		internal static int building;
		internal static bool buildingPrefab;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<Object>> prefabBuilders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		static (string name, AsyncOperation op)? pendingLoad;
		static float fixedAccumulator;

		public static bool quitRequested { get; internal set; }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterPrefab(string path, Func<Object> build) { prefabBuilders[path] = build; prefabs.Remove(path); }

		internal static IEnumerable<GameObject> Live() => all.Where(g => !g.destroyed && !g.prefab).ToList();

		/// <summary>The scene's objects in hierarchy order: each root, then its children depth first.</summary>
		public static IEnumerable<GameObject> Hierarchy()
		{
			var list = new List<GameObject>();
			void Walk(Transform t) { list.Add(t.gameObject); foreach (var c in t.children) Walk(c); }
			foreach (var root in Live().Where(g => g.transform.parent == null)) Walk(root.transform);
			return list;
		}

		internal static Object LoadResource(string path)
		{
			if (prefabs.TryGetValue(path, out var o)) return o;
			if (!prefabBuilders.TryGetValue(path, out var build)) return null;
			bool was = buildingPrefab;
			buildingPrefab = true;
			building++;
			try { o = build(); }
			finally { building--; buildingPrefab = was; }
			prefabs[path] = o;
			return o;
		}

		/// <summary>Loads a scene now: drops the objects not kept, builds the registered one, wakes it.</summary>
		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("Scene '" + name + "' is not registered");
			foreach (var go in Live().Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(go);
			Application.loadedLevelName = name;
			int first = all.Count;
			building++;
			try { build(); }
			finally { building--; }
			foreach (var go in all.Skip(first).Where(g => !g.prefab && !g.destroyed && g.transform.parent == null).ToList())
				if (go.activeInHierarchy) Activate(go);
		}

		/// <summary>An answer from an outside service, delivered at the start of the next frame.</summary>
		public static void Later(Action answer) { lock (later) later.Add(answer); }
		/// <summary>Answers still to deliver, such as a request still in flight.</summary>
		public static int pendingAnswers;

		internal static void RequestLoad(string name, AsyncOperation op) { pendingLoad = (name, op); }

		/// <summary>Runs one frame of 1/60 s.</summary>
		public static void Frame()
		{
			Time.frameCount++;
			// Each frame advances unscaled time by exactly 1/60 s, whatever the wall clock did.
			// The engine instead measures the real time the frame took.
			Time.unscaledDeltaTime = 1f / 60f;
			Time.unscaledTime += Time.unscaledDeltaTime;
			Time.deltaTimeValue = Time.unscaledDeltaTime * Time.timeScale;
			Time.time += Time.deltaTimeValue;
			// A request in flight is answered before the frame goes on, as a fast network would.
			System.Threading.SpinWait.SpinUntil(() => System.Threading.Volatile.Read(ref pendingAnswers) == 0, 10000);
			List<Action> answers;
			lock (later) { answers = later.ToList(); later.Clear(); }
			foreach (var answer in answers) { try { answer(); } catch (Exception e) { LogError(e); } }
			StartPending();
			fixedAccumulator += Time.deltaTimeValue;
			for (int n = 0; Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime && n < 20; n++)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Time.fixedTime += Time.fixedDeltaTime;
				Call("FixedUpdate");
				Physics2D.Step(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			if (fixedAccumulator > Time.fixedDeltaTime * 20) fixedAccumulator = 0;
			StartPending();
			Call("Update");
			ResumeCoroutines();
			foreach (var animator in Behaviours().OfType<Animator>().ToList()) animator.Tick();
			Call("LateUpdate");
			foreach (var d in delayedDestroy.Where(d => d.time <= Time.time).ToList()) { delayedDestroy.Remove(d); DestroyNow(d.obj); }
			foreach (var o in destroyQueue.ToList()) DestroyNow(o);
			destroyQueue.Clear();
			all.RemoveAll(g => g.destroyed);
			if (pendingLoad != null)
			{
				var load = pendingLoad.Value;
				pendingLoad = null;
				LoadScene(load.name);
				load.op.isDone = true;
			}
			Input.EndFrame();
		}

		/// <summary>Ends the run as the engine does on quit: OnApplicationQuit to every script, prefs saved.</summary>
		public static void Quit()
		{
			foreach (var b in Behaviours().OfType<MonoBehaviour>().ToList()) Send(b, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		static IEnumerable<Behaviour> Behaviours()
		{
			foreach (var go in Live())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.components.ToList())
					if (c is Behaviour b && !b.destroyed && b.enabled && b.awoken) yield return b;
			}
		}

		static void Call(string method)
		{
			foreach (var b in Behaviours().OfType<MonoBehaviour>().ToList())
				if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy && b.started) Send(b, method);
		}

		static void StartPending()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var pending = Behaviours().OfType<MonoBehaviour>().Where(b => !b.started).ToList();
				if (pending.Count == 0) return;
				foreach (var b in pending)
				{
					if (b.started || b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
					b.started = true;
					Send(b, "Start");
				}
			}
		}

		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (var c in go.components.ToList())
			{
				if (!go.activeInHierarchy) return;
				Activate(c);
			}
			foreach (var child in go.transform.children.ToList())
				if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
		}

		internal static void Activate(Component c)
		{
			if (c.destroyed) return;
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is Animator a) a.Restart();
				Send(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
			{
				if (c is Animator a) a.Restart();
				Send(c, "OnEnable");
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (var child in go.transform.children.ToList())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
			foreach (var c in go.components.ToList())
			{
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				if (c is Behaviour b && b.enabled && b.awoken && !b.destroyed) Send(b, "OnDisable");
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				foreach (var t in go.GetComponentsInChildren<Transform>(true).Reverse())
				{
					foreach (var c in t.gameObject.components.ToList())
					{
						if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
						c.destroyed = true;
					}
					t.gameObject.destroyed = true;
				}
				go.transform.parentValue?.children.Remove(go.transform);
				go.transform.parentValue = null;
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				if (c is Behaviour b && b.enabled && b.awoken && c.gameObject.activeInHierarchy) Send(b, "OnDisable");
				if (c.awoken) Send(c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return methods[(type, name)] = m;
		}

		/// <summary>Calls a message by name on one script, or on every script of an object.</summary>
		internal static void Send(object target, string method, object arg = null)
		{
			if (target is GameObject go)
			{
				foreach (var c in go.components.OfType<MonoBehaviour>().ToList()) if (!c.destroyed) Send(c, method, arg);
				return;
			}
			if (!(target is MonoBehaviour)) return;
			var m = Find(target.GetType(), method);
			if (m == null) return;
			try
			{
				var ps = m.GetParameters();
				object result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
				if (result is IEnumerator routine) ((MonoBehaviour)target).StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { LogError(e.InnerException); }
		}

		internal static void LogError(Exception e)
		{
			Console.Error.WriteLine("Exception: " + e);
		}

		internal static void Step(Coroutine co)
		{
			while (!co.done)
			{
				if (co.owner.destroyed) { co.done = true; return; }
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { LogError(e); co.done = true; co.owner.coroutines.Remove(co); return; }
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; co.owner.coroutines.Remove(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (y is WaitForSeconds ws) ws.until = Time.time + ws.seconds;
				co.waiting = y;
				co.frame = Time.frameCount;
				return;
			}
		}

		static void ResumeCoroutines()
		{
			foreach (var b in Behaviours().OfType<MonoBehaviour>().ToList())
				foreach (var co in b.coroutines.ToList())
				{
					if (co.done || co.frame >= Time.frameCount) continue;
					if (co.waiting is YieldInstruction yi && !yi.Ready) continue;
					if (!b.gameObject.activeInHierarchy || b.destroyed) break;
					Step(co);
				}
		}
	}

	public abstract class YieldInstruction { internal virtual bool Ready => true; }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		internal float until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
		internal override bool Ready => Time.time >= until;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		internal override bool Ready => isDone;
	}

	public static class Time
	{
		internal static float deltaTimeValue;
		internal static bool inFixedStep;
		public static float deltaTime => inFixedStep ? fixedDeltaTime : deltaTimeValue;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float time { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// This follows the stepped frame clock, so it grows by 1/60 s per frame rather than with
		/// real elapsed time as in the engine.
		/// </summary>
		public static float realtimeSinceStartup => unscaledTime;
		public static int frameCount { get; internal set; }
	}

	public enum KeyCode { Escape, Space }

	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static bool mouseDown;
		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get; private set; }

		/// <summary>The host presses the mouse at a screen point for the next frame.</summary>
		public static void PressMouse(Vector2 screenPoint) { mouseDown = true; mousePosition = screenPoint; }
		public static void PressKey(KeyCode key) { keys.Add(key); }
		public static void Touch(int fingers) { touchCount = fingers; }
		internal static void EndFrame() { keys.Clear(); mouseDown = false; touchCount = 0; }

		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		/// <summary>
		/// Only button 0 can report a press here, while the engine also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WP8Player }
	public enum SystemLanguage { English, French }

	public static class Application
	{
		public static RuntimePlatform platform
		{
			get
			{
				// The platform comes from the UNITY_PLATFORM variable, and any value other than
				// Android or IPhonePlayer gives LinuxPlayer. The engine reports the platform it
				// actually runs on.
				switch (Environment.GetEnvironmentVariable("UNITY_PLATFORM"))
				{
					case "Android": return RuntimePlatform.Android;
					case "IPhonePlayer": return RuntimePlatform.IPhonePlayer;
					default: return RuntimePlatform.LinuxPlayer;
				}
			}
		}
		/// <summary>
		/// Always false, unlike the engine, which gives true when the game runs inside the editor.
		/// </summary>
		public static bool isEditor => false;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// Fixed at English, whereas the engine reports the operating system's language.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		/// <summary>
		/// A fixed string here, whereas the engine returns the version set in the player settings.
		/// </summary>
		public static string version => "1.0";
		/// <summary>
		/// Only stored: frames still step by 1/60 s, while the engine paces its frames by this
		/// value.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Only prints the address, whereas the engine opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
		public static void Quit()
		{
			// Prints and raises quitRequested for the host to act on, while the engine shuts the
			// player down.
			Console.WriteLine("Application.Quit");
			Host.quitRequested = true;
		}
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			Host.RequestLoad(name, op);
			return op;
		}
	}

	public static class Resources
	{
		/// <summary>
		/// A missing path under Illustrations/ gives a blank sprite here, where the engine gives
		/// null.
		/// </summary>
		public static Object Load(string path) => Host.LoadResource(path) ?? (path.StartsWith("Illustrations/") ? Sprite.Blank(path) : null);
		public static T Load<T>(string path) where T : Object
		{
			Object o = Host.LoadResource(path);
			// A missing sprite at any path gives a blank sprite here, where the engine gives null.
			if (o == null && typeof(T) == typeof(Sprite)) return (T)(Object)Sprite.Blank(path);
			if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
			return o as T;
		}
		/// <summary>
		/// Unloads nothing and returns an operation that is already done.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 pixels and 320 dpi, whereas the engine reports the real display.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
		public static float dpi => 320f;
	}

	public static class SystemInfo
	{
		/// <summary>The same for a machine on every start: a hash of its name that does not vary per process.</summary>
		public static string deviceUniqueIdentifier => "device-" + BitConverter.ToString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName)), 0, 4).Replace("-", "").ToLowerInvariant();
		/// <summary>
		/// Fixed at 2048, whereas the engine reports the device's actual memory.
		/// </summary>
		public static int systemMemorySize => 2048;
	}

	public static class Handheld
	{
		/// <summary>
		/// The body is empty, so nothing vibrates, unlike the engine on a handheld device.
		/// </summary>
		public static void Vibrate() { }
	}

	public static class GUIUtility
	{
		public static int hotControl { get; set; }
	}
}

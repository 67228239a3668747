// Stand-in for the game engine's object model (UnityEngine): Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform and RectTransform with a real hierarchy. The player loop that
// drives them is in Host.cs. Written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public string name { get; set; } = "";

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		/// <summary>
		/// Equals compares references only, so a destroyed object is not Equal to null here even
		/// though == treats it as null; Unity's Equals gives the same answer as its ==.
		/// </summary>
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name;

		public static Object Instantiate(Object original) => Clone.Of(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone.Of(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone.Of(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone.Of(original, position, rotation);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			if (t <= 0f) Host.destroyQueue.Add(obj);
			else Host.delayedDestroy.Add((Time.time + t, obj));
		}
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in Host.Live())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (var c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
			}
			return list.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keep;
		internal bool prefab;
		public Transform transform { get; private set; }
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("GameObject") { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			prefab = Host.buildingPrefab;
			transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transform);
			Host.all.Add(this);
			foreach (var t in types) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}
		internal GameObject(string name, Transform transform)
		{
			this.name = name;
			this.transform = transform;
			Attach(transform);
		}
		internal void Attach(Component c) { c.gameObject = this; components.Add(c); }

		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => !destroyed && !prefab && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool was = activeInHierarchy;
			if (!value && was) Host.Deactivate(this);
			activeSelfValue = value;
			if (value && activeInHierarchy) Host.Activate(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (activeInHierarchy && Host.building == 0) Host.Activate(c);
			return c;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
		{
			// Only each object's own active flag is checked, so an object whose parent is inactive
			// still yields its components. Unity leaves out every object that is not active in the
			// hierarchy unless includeInactive is true.
			if (!includeInactive && !go.activeSelfValue) return;
			list.AddRange(go.components.Where(c => !c.destroyed && c is T).Cast<T>());
			foreach (var child in go.transform.children.ToList()) Collect(child.gameObject, list, includeInactive);
		}
		/// <summary>
		/// Every object up the chain is searched whatever its active state, whereas this overload
		/// in Unity returns only components on active objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public new string name { get { return gameObject.name; } set { gameObject.name = value; } }
		internal bool awoken;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
		public override string ToString() => gameObject == null ? GetType().Name : gameObject.name + " (" + GetType().Name + ")";
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (awoken && gameObject != null && gameObject.activeInHierarchy)
					Host.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
	}

	public class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal object waiting;
		internal int frame;
		internal bool done;
		internal override bool Ready => done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { owner = this };
			co.stack.Push(routine);
			coroutines.Add(co);
			Host.Step(co);
			return co;
		}
		public void StopAllCoroutines()
		{
			foreach (var co in coroutines) co.done = true;
			coroutines.Clear();
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentValue; } set { SetParent(value); } }
		public Transform root { get { var t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
		/// throws a UnityException for a child out of bounds.
		/// </summary>
		public Transform GetChild(int i) => children[i];
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentValue) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			parentValue?.children.Remove(this);
			parentValue = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool now = gameObject.activeInHierarchy;
			if (was && !now) Host.Deactivate(gameObject);
			else if (!was && now && Host.building == 0) Host.Activate(gameObject);
		}
		static float Div(float a, float b) => b == 0 ? a : a / b;

		public Vector3 position
		{
			get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
			set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentValue == null ? local : parentValue.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentValue != null) p = parentValue.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}
		public void Translate(Vector3 d) => position += rotation * d;
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		/// <summary>
		/// A root always reports index 0 here, and SetSiblingIndex below does nothing for it. Unity
		/// keeps an order of root objects within their scene and moves them in it.
		/// </summary>
		public int GetSiblingIndex() => parentValue == null ? 0 : parentValue.children.IndexOf(this);
		public void SetSiblingIndex(int i)
		{
			if (parentValue == null) return;
			parentValue.children.Remove(this);
			parentValue.children.Insert(Mathf.Clamp(i, 0, parentValue.children.Count), this);
		}
	}

	/// <summary>
	/// A UI transform. Its anchored position is its local position and its rect is its size around
	/// the pivot; under a screen canvas the world position is in screen pixels.
	/// </summary>
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

	/// <summary>Copies a prefab or live object tree the way the engine's Instantiate does.</summary>
	static class Clone
	{
		public static Object Of(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(srcRoot, null, map);
			foreach (var pair in map.ToList())
				if (pair.Key is Component src) FixFields(src, (Component)pair.Value, map);
			copy.transform.localPosition = position ?? srcRoot.transform.localPosition;
			copy.transform.localRotation = rotation ?? srcRoot.transform.localRotation;
			copy.name = srcRoot.name + "(Clone)";
			if (copy.activeInHierarchy && Host.building == 0) Host.Activate(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var t = (Transform)Shallow(src.transform);
			t.children = new List<Transform>();
			var go = new GameObject(src.name, t) { layer = src.layer, tag = src.tag, activeSelfValue = src.activeSelfValue, prefab = Host.buildingPrefab };
			Host.all.Add(go);
			map[src] = go;
			map[src.transform] = t;
			t.parentValue = parent;
			parent?.children.Add(t);
			foreach (var c in src.components)
			{
				if (c == src.transform || c.destroyed) continue;
				var cc = (Component)Shallow(c);
				go.Attach(cc);
				map[c] = cc;
			}
			foreach (var child in src.transform.children) CopyTree(child.gameObject, t, map);
			return go;
		}

		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);
		static object Shallow(object o) => memberwise.Invoke(o, null);

		static void FixFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			dst.destroyed = false;
			dst.awoken = false;
			if (dst is MonoBehaviour mb) { mb.started = false; mb.coroutines = new List<Coroutine>(); }
			for (Type type = src.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
			{
				// All instance fields are copied here, public or private, serialized or not, and
				// Deep also copies dictionaries and sets. Unity's Instantiate carries over only
				// serialized fields, so in Unity other fields and such collections start in the
				// clone as the script's constructor and field initializers leave them.
				foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && f.FieldType.IsPrimitive) continue;
					if (type == typeof(Transform) && (f.Name == "children" || f.Name == "parentValue")) continue;
					if (type == typeof(MonoBehaviour)) continue;
					f.SetValue(dst, Deep(f.GetValue(src), map));
				}
			}
		}

		static object Deep(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || v is Delegate) return v;
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>))) return Activator.CreateInstance(t, v);
			if (v is Array a)
			{
				var copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Deep(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (var e in list) copy.Add(Deep(e, map));
				return copy;
			}
			if (((t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly) || t.Namespace == "UnityEngine.Events" || t.Namespace == "UnityEngine.UI")
			{
				object copy = Shallow(v);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (var f in bt.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
						f.SetValue(copy, Deep(f.GetValue(v), map));
				return copy;
			}
			return v;
		}
	}
}

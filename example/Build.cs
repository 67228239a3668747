using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the engine's scene and prefab files hold, made by hand: objects, their components, and a
/// blank placeholder, named after the field, for each serialized reference left unset.
/// </summary>
public static class Build
{
	/// <summary>
	/// A UI object under parent (a screen canvas: positions are in pixels).
	/// </summary>
	public static GameObject Ui(string name, Transform parent, float x = 0f, float y = 0f, params Type[] components)
	{
		var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
		Place(go, parent, x, y);
		foreach (var c in go.GetComponents<Component>())
		{
			Fill(c);
		}
		return go;
	}

	/// <summary>
	/// A world object under parent (null for a root).
	/// </summary>
	public static GameObject Obj(string name, Transform parent, float x = 0f, float y = 0f, params Type[] components)
	{
		var go = new GameObject(name, components);
		Place(go, parent, x, y);
		foreach (var c in go.GetComponents<Component>())
		{
			Fill(c);
		}
		return go;
	}

	private static void Place(GameObject go, Transform parent, float x, float y)
	{
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = new Vector3(x, y, 0f);
	}

	/// <summary>
	/// A UI button with its image.
	/// </summary>
	public static Button Button(string name, Transform parent, float x = 0f, float y = 0f)
	{
		return Ui(name, parent, x, y, typeof(Image), typeof(Button)).GetComponent<Button>();
	}

	public static T Get<T>(this GameObject go) where T : Component
	{
		return go.GetComponent<T>();
	}

	/// <summary>
	/// Gives an object its animation clip table.
	/// </summary>
	public static Animator Clips(GameObject go, AnimatorController controller, bool unscaled = false)
	{
		var animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
		animator.controller = controller;
		animator.updateMode = unscaled ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
		return animator;
	}

	/// <summary>
	/// Sets every serialized reference still empty to a blank placeholder named after its field:
	/// a blank sprite, an FMOD snapshot, or a child object holding a component of the field's type.
	/// </summary>
	public static void Fill(Component component, int depth = 3)
	{
		if (depth == 0 || component.GetType().Assembly != typeof(Player).Assembly)
		{
			return;
		}
		bool ui = component.transform is RectTransform;
		for (Type type = component.GetType(); type != null && type.Assembly == typeof(Player).Assembly; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsDefined(typeof(NonSerializedAttribute)))
				{
					continue;
				}
				Type t = field.FieldType;
				if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsAbstract || (UnityEngine.Object)field.GetValue(component) != null)
				{
					continue;
				}
				field.SetValue(component, Placeholder(field.Name, t, component.transform, ui, depth));
			}
		}
	}

	private static UnityEngine.Object Placeholder(string name, Type t, Transform parent, bool ui, int depth)
	{
		if (t == typeof(Sprite))
		{
			return Sprite.Blank(name);
		}
		if (t == typeof(FMODAsset))
		{
			return new FMODAsset { name = name, path = "snapshot:/" + name };
		}
		if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
		{
			var go = new GameObject(name, ui || t == typeof(RectTransform) ? new[] { typeof(RectTransform) } : new Type[0]);
			go.transform.SetParent(parent, false);
			if (t == typeof(GameObject))
			{
				return go;
			}
			if (typeof(Transform).IsAssignableFrom(t))
			{
				return go.transform;
			}
			if (t == typeof(Button))
			{
				go.AddComponent<Image>();
			}
			Component c = go.AddComponent(t);
			if (name == "gameCenterButton")
			{
				// Each social button carries its Android sprite.
				go.AddComponent<SocialButton>().androidSprite = Sprite.Blank("androidSprite");
			}
			Fill(c, depth - 1);
			return c;
		}
		return null;
	}
}

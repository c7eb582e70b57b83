// The host's part: helpers that build scene objects in code, as the engine's editor would hold
// them. A component's unassigned serialized references are filled with fresh child objects of the
// field's type, named after the field, so paths read like the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Example
{
	public static class SceneKit
	{
		/// <summary>Components the game's classes expect beside them on the same object.</summary>
		static readonly Dictionary<Type, Type[]> companions = new Dictionary<Type, Type[]>
		{
			{ typeof(UIButton), new[] { typeof(Button), typeof(Image) } },
			{ typeof(UIScore), new[] { typeof(Animation) } },
		};

		public static GameObject Node(string name, Transform parent = null, bool active = true)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent);
			go.SetActive(active);
			return go;
		}

		/// <summary>A new child object holding a T, its companions, and its filled references.</summary>
		public static T Child<T>(Transform parent, string name, bool active = true) where T : Component
		{
			return Add<T>(Node(name, parent, active));
		}

		public static T Add<T>(GameObject go) where T : Component
		{
			return (T)Add(go, typeof(T), 0);
		}

		static Component Add(GameObject go, Type type, int depth)
		{
			foreach (var pair in companions)
				if (pair.Key.IsAssignableFrom(type))
					foreach (Type companion in pair.Value)
						if (go.GetComponent(companion) == null) go.AddComponent(companion);
			Component component = go.AddComponent(type);
			Fill(component, depth);
			return component;
		}

		static Component GetComponent(this GameObject go, Type type)
		{
			return go.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType);
		}

		/// <summary>A reference back to an enclosing object: the nearest ancestor holding the type.</summary>
		static Component GetComponentInParent(this GameObject go, Type type)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				Component found = t.gameObject.GetComponent(type);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>Gives every unassigned object reference a fresh child named after the field.
		/// Singletons, menus and fields set by code at run time are left to the game.</summary>
		public static void Fill(Component component, int depth = 0)
		{
			if (depth > 3) return;
			for (Type t = component.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsDefined(typeof(HideInInspector)) || field.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (field.GetValue(component) is UnityEngine.Object current && current != null) continue;
					Type type = field.FieldType;
					if (type == typeof(GameObject))
						field.SetValue(component, Node(field.Name, component.transform));
					else if (typeof(Component).IsAssignableFrom(type) && !IsFoundAtRunTime(type))
					{
						if (type == typeof(UIButton)) type = typeof(UIGenericButton);
						if (type.IsAbstract) continue;
						Component ancestor = component.transform.parent != null && !typeof(Transform).IsAssignableFrom(type) ? component.transform.parent.gameObject.GetComponentInParent(type) : null;
						if (ancestor != null)
							field.SetValue(component, ancestor);
						else if (type == typeof(Transform) || type == typeof(RectTransform))
							field.SetValue(component, Node(field.Name, component.transform).transform);
						else
							field.SetValue(component, Add(Node(field.Name, component.transform), type, depth + 1));
					}
				}
			}
		}

		static bool IsFoundAtRunTime(Type type)
		{
			if (type == typeof(UIMenu) || type == typeof(Camera)) return true;
			for (Type t = type; t != null; t = t.BaseType)
				if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(MonoSingleton<>) || t.GetGenericTypeDefinition() == typeof(Singleton<>)))
					return true;
			return false;
		}

		public static bool HasChild(Transform parent, string name)
		{
			return parent.Cast<Transform>().Any(t => t.name == name);
		}

		/// <summary>A menu of the given type under the interface root, hidden until UIManager shows it.</summary>
		public static UIMenu Menu(Transform root, UIMenuType type, bool modal = false)
		{
			var menu = Child<UIMenu>(root, type.ToString(), false);
			menu.Type = type;
			menu.IsModal = modal;
			return menu;
		}

		/// <summary>A button, fired by the back key too, that goes back to the given menu.</summary>
		public static UIShowMenuButton BackButton(Transform menu, UIMenuType to)
		{
			var back = Child<UIShowMenuButton>(menu, "BackButton");
			back.menuType = to;
			back.androidBackTriggered = true;
			return back;
		}

		/// <summary>The menu of the type that another part built.</summary>
		public static Transform MenuOf(Transform root, UIMenuType type)
		{
			return root.GetComponentsInChildren<UIMenu>(true).First(m => m.Type == type).transform;
		}

		/// <summary>A text label holding a fixed localised text.</summary>
		public static Text Label(Transform parent, string name, string localizedKey)
		{
			var label = Child<SmartLocalization.Editor.LocalizedText>(parent, name);
			label.localizedKey = localizedKey;
			return label.GetComponent<Text>();
		}
	}
}

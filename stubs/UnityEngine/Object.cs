// Stand-in for the game engine's object model: objects, game objects with components, the
// transform hierarchy, activation and the messages behaviours receive. No drawing, no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		/// <summary>A destroyed object compares equal to null, as in the engine.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && destroyed;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		/// <summary>Takes effect at the end of the frame: OnDisable, OnDestroy, then the object equals null.</summary>
		public static void Destroy(Object obj)
		{
			if (obj == null) return;
			PlayerLoop.QueueDestroy(obj);
		}

		/// <summary>Keeps the object's root when a scene loads.</summary>
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go == null) return;
			go.transform.root.gameObject.keepOnLoad = true;
		}

		/// <summary>The first component of type T on an active object, in creation order.</summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var go in PlayerLoop.objects.ToList())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (var c in go.components)
					if (c is T t && !c.destroyed) return t;
			}
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return Instantiate(original, null);
		}

		/// <summary>Copies the whole object tree with its components' serialized fields; references
		/// inside the tree point at the copies. Awake and OnEnable run before it returns.</summary>
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			if (original is ScriptableObject so)
				return (T)(Object)Cloner.CloneScriptable(so);
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = Cloner.CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.SetParentSilently(parent);
			copy.RefreshActivation();
			return (T)map[original];
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool activeState;
		internal bool keepOnLoad;
		readonly Transform transformValue;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		/// <summary>A copy starts as not yet activated, so its first activation sends Awake.</summary>
		internal GameObject(string name, bool activated)
		{
			this.name = name;
			// Every object gets a RectTransform here, whereas the engine gives a plain Transform
			// to objects not built for the UI, so a cast to RectTransform succeeds on any object
			// in this stub.
			transformValue = new RectTransform();
			AttachComponent(transformValue);
			PlayerLoop.objects.Add(this);
			activeState = activated;
		}

		public Transform transform { get { return transformValue; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy { get { return activeState && !destroyed; } }

		internal bool ComputeActive()
		{
			if (!activeSelfValue) return false;
			var p = transformValue.parentTransform;
			return p == null || p.gameObject.ComputeActive();
		}

		public void SetActive(bool value)
		{
			if (destroyed || activeSelfValue == value) return;
			activeSelfValue = value;
			RefreshActivation();
		}

		/// <summary>Sends OnEnable or OnDisable (and Awake, the first time) down the hierarchy to
		/// every object whose active state changed.</summary>
		internal void RefreshActivation()
		{
			bool now = ComputeActive();
			if (now == activeState) return;
			if (now) ActivateTree(this); else DeactivateTree(this);
		}

		internal static void AwakeTree(GameObject go)
		{
			foreach (var c in go.components.ToList())
				if (c is MonoBehaviour mb && !mb.awoken) mb.RunAwakeAndEnable();
			foreach (var child in go.transform.children.ToList())
				if (child.gameObject.activeSelfValue) AwakeTree(child.gameObject);
		}

		/// <summary>The whole tree turns active first, then its components get Awake and OnEnable,
		/// so a parent's Awake already finds its active children, as in the engine.</summary>
		static void ActivateTree(GameObject go)
		{
			var turnedOn = new List<(GameObject go, int activation, List<Component> components)>();
			MarkActive(go, turnedOn);
			foreach (var (g, activation, components) in turnedOn)
				foreach (var c in components)
				{
					if (!g.activeState || g.destroyed || g.activations != activation) break;
					if (c is MonoBehaviour mb && !mb.destroyed)
					{
						if (!mb.awoken) { if (!PlayerLoop.buildingScene) mb.RunAwakeAndEnable(); }
						else if (mb.enabled) mb.RunEnable();
					}
				}
		}

		/// <summary>Counts activations, so an object switched off and on again meanwhile (and
		/// enabled then) is not enabled twice; components added meanwhile got theirs on adding.</summary>
		int activations;

		static void MarkActive(GameObject go, List<(GameObject, int, List<Component>)> turnedOn)
		{
			if (go.destroyed || !go.activeSelfValue || go.activeState) return;
			go.activeState = true;
			turnedOn.Add((go, ++go.activations, go.components.ToList()));
			foreach (var child in go.transform.children.ToList())
				MarkActive(child.gameObject, turnedOn);
		}

		static void DeactivateTree(GameObject go)
		{
			if (!go.activeState) return;
			go.activeState = false;
			foreach (var c in go.components.ToList())
				if (c is MonoBehaviour mb && mb.awoken && mb.enabled && !mb.destroyed) mb.RunDisable();
			PlayerLoop.StopCoroutinesOf(go);
			foreach (var child in go.transform.children.ToList())
				DeactivateTree(child.gameObject);
		}

		internal void AttachComponent(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			// Components a class requires are added first, as the engine adds them.
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!components.Any(c => required.m_Type0.IsInstanceOfType(c))) AddComponent(required.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			AttachComponent(c);
			if (c is MonoBehaviour mb && activeInHierarchy && !PlayerLoop.buildingScene) mb.RunAwakeAndEnable();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
				if (c is T t && !c.destroyed) return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => !c.destroyed).OfType<T>().ToArray();
		}

		/// <summary>Searches the object itself and its children that are active themselves; an
		/// inactive parent of the object hides nothing, as in the engine (the game refreshes hidden
		/// cards this way).</summary>
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (var child in transform.children)
			{
				if (!includeInactive && !child.gameObject.activeSelfValue) continue;
				T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			list.AddRange(GetComponents<T>());
			foreach (var child in transform.children)
				if (includeInactive || child.gameObject.activeSelfValue) child.gameObject.CollectInChildren(list, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parentTransform)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }

		public override string name
		{
			get { return owner != null ? owner.name : base.name; }
			set { if (owner != null) owner.name = value; else base.name = value; }
		}

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
				{
					if (value) mb.RunEnable(); else mb.RunDisable();
				}
			}
		}

		public bool isActiveAndEnabled { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		internal void RunAwakeAndEnable()
		{
			awoken = true;
			PlayerLoop.behaviours.Add(this);
			PlayerLoop.SendMessage(this, "Awake");
			if (enabled && gameObject.activeInHierarchy && !destroyed) RunEnable();
		}

		internal void RunEnable() { PlayerLoop.SendMessage(this, "OnEnable"); }
		internal void RunDisable() { PlayerLoop.SendMessage(this, "OnDisable"); }

		/// <summary>Runs the routine up to its first yield now; nothing when the object is inactive.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// A null routine only logs this warning and returns null here, whereas the engine
			// throws for it; the engine also reports the inactive case as an error rather than a
			// warning.
			if (routine == null || destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return PlayerLoop.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) routine.Stop();
		}

		public void StopAllCoroutines()
		{
			PlayerLoop.StopCoroutinesOf(this);
		}
	}

	/// <summary>Data assets; the host fills them from their JSON files.</summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var so = (T)Activator.CreateInstance(typeof(T), true);
			so.name = typeof(T).Name;
			return so;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		[SerializeField] Vector3 m_LocalPosition;
		[SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation; }
			set { m_LocalRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set
			{
				Vector3 to = value.normalized;
				Vector3 axis = Vector3.Cross(Vector3.forward, to);
				float dot = Mathf.Clamp(Vector3.Dot(Vector3.forward, to), -1f, 1f);
				float angle = (float)(Math.Acos(dot) * 180.0 / Math.PI);
				// The engine sets forward with a look rotation that keeps the world up axis; this
				// stub takes the shortest turn from the world forward axis instead, so the roll
				// about the new forward can differ from the engine's, for example for a direction
				// tilted both up and sideways.
				rotation = axis.magnitude < 1e-5f ? (dot > 0 ? Quaternion.identity : Quaternion.AngleAxis(180f, Vector3.up)) : Quaternion.AngleAxis(angle, axis);
			}
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public Transform root
		{
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		/// <summary>Keeps the world position, as the engine does.</summary>
		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 world = position;
			SetParentSilently(newParent);
			if (worldPositionStays) position = world;
			gameObject.RefreshActivation();
		}

		internal void SetParentSilently(Transform newParent)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
		}

		public void SetAsLastSibling()
		{
			if (parentTransform == null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Add(this);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToList().GetEnumerator();
		}
	}

	/// <summary>Every object's transform here; its rectangle is its size around its pivot.</summary>
	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		/// <summary>
		/// This is a plain field here, not tied to localPosition as in the engine, so setting one
		/// leaves the other unchanged.
		/// </summary>
		public Vector2 anchoredPosition;
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Rect rect
		{
			// The size here is sizeDelta alone, whereas the engine adds the parent's size times
			// the anchor spread (anchorMax minus anchorMin), so the two agree only while anchorMin
			// equals anchorMax.
			get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 max = offsetMax;
				sizeDelta = max - value;
				anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 min = offsetMin;
				sizeDelta = value - min;
				anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			// The engine picks sizeDelta so that the rect gets this size under the current
			// anchors; here sizeDelta takes the size directly, which matches the engine only while
			// the anchors coincide.
			if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
		}
	}
}

// Stand-in for the engine's player loop: the host calls Frame() to run one frame on a simulated
// clock (Start, FixedUpdate steps, Update, coroutines, LateUpdate, OnGUI, then the destroys and
// scene loads of the frame). Messages are found by name, as the engine finds them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<string, AsyncOperation>> sceneLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messageCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		internal static bool buildingScene;

		/// <summary>Unscaled seconds of game time one frame lasts.</summary>
		public static float frameTime = 1f / 30f;

		/// <summary>The name of the scene loaded last.</summary>
		public static string activeScene { get; private set; }

		/// <summary>The host registers how each scene is built; LoadScene runs the builder.</summary>
		public static void RegisterScene(string sceneName, Action builder)
		{
			sceneBuilders[sceneName] = builder;
		}

		/// <summary>The objects at the top of the hierarchy, in creation order.</summary>
		public static List<GameObject> Roots()
		{
			return objects.Where(go => !go.destroyed && go.transform.parent == null).ToList();
		}

		/// <summary>Runs frames until the given game time (unscaled) has passed.</summary>
		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, (int)Math.Ceiling(seconds / frameTime - 0.0001f));
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Runs frames until the condition holds or the time runs out; true when it held.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			for (float t = 0; t < maxSeconds; t += frameTime)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		public static void Frame()
		{
			Time.BeginFrame(frameTime);
			Input.BeginFrame();

			foreach (var mb in behaviours.ToList())
			{
				if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled)
				{
					mb.started = true;
					SendMessage(mb, "Start");
				}
			}
			while (Time.TakeFixedStep())
				Send("FixedUpdate");
			Time.EndFixedSteps();
			Send("Update");
			Coroutine.StepAll();
			Send("LateUpdate");
			GUILayout.BeginFrame();
			Send("OnGUI");

			ProcessDestroys();
			var loads = sceneLoads.ToList();
			sceneLoads.Clear();
			foreach (var load in loads)
			{
				LoadScene(load.Key);
				load.Value.isDone = true;
			}
			// Objects that destroyed themselves on waking never start.
			ProcessDestroys();
		}

		static void Send(string message)
		{
			foreach (var mb in behaviours.ToList())
				if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) SendMessage(mb, message);
		}

		/// <summary>Calls the named parameterless method, public or not, declared on the behaviour's
		/// class or a base class; one that returns IEnumerator starts as a coroutine.</summary>
		internal static void SendMessage(MonoBehaviour target, string message)
		{
			MethodInfo method = FindMessage(target.GetType(), message);
			if (method == null) return;
			try
			{
				object result = method.Invoke(target, null);
				if (result is IEnumerator routine) target.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		static MethodInfo FindMessage(Type type, string message)
		{
			var key = new KeyValuePair<Type, string>(type, message);
			if (messageCache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (found != null) break;
			}
			messageCache[key] = found;
			return found;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine(owner, routine);
			coroutines.Add(co);
			co.Advance();
			return co;
		}

		internal static void StopCoroutinesOf(GameObject go)
		{
			foreach (var co in coroutines.ToList())
				if (ReferenceEquals(co.owner.owner, go)) co.Stop();
		}

		internal static void StopCoroutinesOf(MonoBehaviour mb)
		{
			foreach (var co in coroutines.ToList())
				if (co.owner == mb) co.Stop();
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
		}

		static void ProcessDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				var list = destroyQueue.ToList();
				destroyQueue.Clear();
				foreach (var obj in list) DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeState)
				{
					go.activeSelfValue = false;
					go.RefreshActivation();
				}
				go.transform.SetParentSilently(null);
				DestroyTree(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) return;
				if (c is MonoBehaviour mb)
				{
					if (mb.awoken && mb.enabled && c.gameObject.activeInHierarchy) mb.RunDisable();
					StopCoroutinesOf(mb);
					if (mb.awoken) SendMessage(mb, "OnDestroy");
					behaviours.Remove(mb);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.components.ToList())
			{
				if (c is MonoBehaviour mb)
				{
					StopCoroutinesOf(mb);
					if (mb.awoken) SendMessage(mb, "OnDestroy");
					behaviours.Remove(mb);
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			objects.Remove(go);
			foreach (var child in go.transform.children.ToList())
				DestroyTree(child.gameObject);
		}

		internal static void QueueSceneLoad(string sceneName, AsyncOperation operation)
		{
			sceneLoads.Add(new KeyValuePair<string, AsyncOperation>(sceneName, operation));
		}

		/// <summary>Destroys the current scene's objects (all but those kept on load) and builds the
		/// named scene with the host's builder; its objects get Awake and OnEnable once all exist.</summary>
		public static void LoadScene(string sceneName)
		{
			if (!sceneBuilders.TryGetValue(sceneName, out Action builder))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (var go in objects.ToList())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			activeScene = sceneName;
			buildingScene = true;
			try
			{
				builder();
			}
			finally
			{
				buildingScene = false;
			}
			foreach (var go in objects.ToList())
				if (!go.destroyed && go.transform.parent == null && go.activeInHierarchy) GameObject.AwakeTree(go);
		}

		/// <summary>Destroys every object and resets the clock, for a fresh start of the game.</summary>
		public static void Reset()
		{
			foreach (var go in objects.ToList())
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			sceneLoads.Clear();
			Time.Reset();
			Application.Reset();
			activeScene = null;
		}
	}
}

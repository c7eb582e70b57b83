// Stand-in for the engine's services: the simulated clock, logging, the application and its
// data folder, input from the host, resources from src/Resources, and the components that keep
// their state only (audio, animation, cameras, renderers, text measuring, immediate-mode GUI).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		static float scaledTime;
		static float frameDelta;
		static float fixedAccumulator;
		static bool inFixedStep;

		public static int frameCount { get; private set; }
		public static float time { get { return scaledTime; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta * timeScale; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;

		internal static void BeginFrame(float unscaledDelta)
		{
			frameCount++;
			frameDelta = unscaledDelta;
			scaledTime += unscaledDelta * timeScale;
			fixedAccumulator += unscaledDelta * timeScale;
		}

		internal static bool TakeFixedStep()
		{
			if (fixedDeltaTime <= 0 || fixedAccumulator < fixedDeltaTime) return false;
			fixedAccumulator -= fixedDeltaTime;
			inFixedStep = true;
			return true;
		}

		internal static void EndFixedSteps() { inFixedStep = false; }

		internal static void Reset()
		{
			scaledTime = 0;
			fixedAccumulator = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception e) { Write(LogType.Exception, e); }
		/// <summary>
		/// Draws nothing, where Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Application.RaiseLog(text, type);
			if (!Application.logToConsole) return;
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
			Console.WriteLine(prefix + text);
		}
	}

	public static class Application
	{
		static string dataPath = Path.Combine(Path.GetTempPath(), "RenraVio");

		/// <summary>
		/// Always true, where Unity's is false in the Editor outside Play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }

		/// <summary>The folder the host sets for the saved profile and settings.</summary>
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; }
		}

		/// <summary>Set by the host to keep the log off standard output.</summary>
		public static bool logToConsole = true;

		public static event Action<string, string, LogType> logMessageReceived;

		internal static void RaiseLog(string text, LogType type)
		{
			// The stack trace argument is always empty here, where Unity passes the message's
			// stack trace.
			logMessageReceived?.Invoke(text, "", type);
		}

		/// <summary>The addresses opened, in order; no browser here.</summary>
		public static readonly List<string> openedUrls = new List<string>();

		public static bool quitRequested { get; private set; }

		public static void OpenURL(string url)
		{
			openedUrls.Add(url);
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			// Only records the request and logs it, where a Unity player would close.
			quitRequested = true;
			Debug.Log("Application.Quit");
		}

		internal static void Reset()
		{
			quitRequested = false;
			openedUrls.Clear();
		}
	}

	/// <summary>Kept in PlayerPrefs.json under the data folder.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		public static void DeleteAll()
		{
			values.Clear();
			if (File.Exists(FilePath)) File.Delete(FilePath);
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
		}
	}

	public static class SystemInfo
	{
		/// <summary>Stable on one machine: a hash of its machine id and name.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(machineId + Environment.MachineName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920 by 1080 and writable here, where Unity reports the real screen size
		/// through read-only properties.
		/// </summary>
		public static int width = 1920;
		public static int height = 1080;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public enum KeyCode { None = 0, Escape = 27, Q = 113, F1 = 282 }

	/// <summary>A key or mouse release from the host answers during the next frame only.</summary>
	public static class Input
	{
		static HashSet<KeyCode> keysNow = new HashSet<KeyCode>();
		static HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
		static HashSet<int> buttonsUpNow = new HashSet<int>();
		static HashSet<int> buttonsUpNext = new HashSet<int>();

		public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key); }
		public static bool GetMouseButtonUp(int button) { return buttonsUpNow.Contains(button); }

		public static void SimulateKeyDown(KeyCode key) { keysNext.Add(key); }
		public static void SimulateMouseButtonUp(int button) { buttonsUpNext.Add(button); }

		internal static void BeginFrame()
		{
			keysNow = keysNext;
			keysNext = new HashSet<KeyCode>();
			buttonsUpNow = buttonsUpNext;
			buttonsUpNext = new HashSet<int>();
		}
	}

	/// <summary>Reads the files under Resources beside the build output; the path has no extension.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".json", ".tsv", ".csv", ".bytes" };
		static readonly string[] imageExtensions = { ".png", ".jpg" };
		static readonly string[] audioExtensions = { ".wav", ".ogg", ".mp3" };

		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object
		{
			string key = typeof(T).FullName + ":" + path;
			if (loaded.TryGetValue(key, out Object cached)) return cached as T;
			Object asset = null;
			string name = Path.GetFileName(path);
			string file;
			if (typeof(T) == typeof(TextAsset) && (file = Find(path, textExtensions)) != null)
				asset = new TextAsset(File.ReadAllText(file)) { name = name };
			else if (typeof(T) == typeof(Sprite) && Find(path, imageExtensions) != null)
				asset = new Sprite { name = name };
			else if (typeof(T) == typeof(AudioClip) && (file = Find(path, audioExtensions)) != null)
				asset = new AudioClip(name, AudioClip.LengthOf(file));
			else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && (file = Find(path, new[] { ".json" })) != null)
			{
				asset = (Object)Activator.CreateInstance(typeof(T), true);
				asset.name = name;
				JsonConvert.PopulateObject(File.ReadAllText(file), asset);
			}
			if (asset != null) loaded[key] = asset;
			return asset as T;
		}

		static string Find(string path, string[] extensions)
		{
			foreach (string ext in extensions)
			{
				string file = Path.Combine(root, path + ext);
				if (File.Exists(file)) return file;
			}
			return null;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }

		/// <summary>The length of a PCM wave file; one second for other files.</summary>
		internal static float LengthOf(string file)
		{
			byte[] data = File.ReadAllBytes(file);
			if (data.Length < 44 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF") return 1f;
			int byteRate = BitConverter.ToInt32(data, 28);
			return byteRate > 0 ? (data.Length - 44) / (float)byteRate : 1f;
		}
	}

	/// <summary>Plays nothing but logs its clip's name on Play; it is playing from Play until its clip's length has passed, while enabled.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool playOnAwake = true;
		public bool loop;
		public float volume = 1f;
		float startTime;
		bool playing;

		public bool isPlaying
		{
			get { return playing && isActiveAndEnabled && clip != null && (loop || Time.time - startTime < clip.length); }
		}

		public void Play()
		{
			playing = true;
			startTime = Time.time;
			Debug.Log("Sound plays: " + clip?.name);
		}

		public void Stop()
		{
			playing = false;
		}
	}

	public class AnimationClip : Object
	{
	}

	/// <summary>Nothing moves.</summary>
	public class Animation : Behaviour
	{
		public AnimationClip clip;

		/// <summary>
		/// Always true, where Unity returns false when the animation cannot be played, such as with
		/// no clip.
		/// </summary>
		public bool Play() { return true; }
		public bool Play(string animation) { return true; }
		public void Rewind() { }
		public void Stop() { }
	}

	/// <summary>Nothing moves.</summary>
	public class Animator : Behaviour
	{
		public void Play(string stateName) { }
		public void SetBool(string name, bool value) { }
		public void SetFloat(string name, float value) { }
		public void SetInteger(string name, int value) { }
		public void SetTrigger(string name) { }
	}

	/// <summary>Maps screen pixels to world units at 100 pixels a unit, centred on the camera.</summary>
	public class Camera : Behaviour
	{
		/// <summary>
		/// Any camera found, without the MainCamera tag and the enabled state that Unity's
		/// Camera.main checks.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera>(); } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / 100f, c.y + (p.y - Screen.height / 2f) / 100f, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) * 100f + Screen.width / 2f, (p.y - c.y) * 100f + Screen.height / 2f, p.z - c.z);
		}
	}

	public class Material : Object
	{
		/// <summary>
		/// Both do nothing, where Unity sets the named property on the material's shader.
		/// </summary>
		public void SetFloat(string name, float value) { }
		public void SetTextureOffset(string name, Vector2 offset) { }
	}

	public class Renderer : Component
	{
		public int sortingOrder;
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class ParticleSystem : Component
	{
		public VelocityOverLifetimeModule velocityOverLifetime = new VelocityOverLifetimeModule();

		public class VelocityOverLifetimeModule
		{
			public float yMultiplier = 1f;
		}
	}

	public struct UILineInfo
	{
		public int startCharIdx;
	}

	public struct TextGenerationSettings
	{
		public Vector2 generationExtents;
		public int fontSize;
	}

	/// <summary>Breaks text into lines at spaces, a character being half the font size wide.</summary>
	public class TextGenerator
	{
		readonly List<UILineInfo> lineList = new List<UILineInfo>();

		public IList<UILineInfo> lines { get { return lineList; } }
		public int lineCount { get { return lineList.Count; } }

		public bool Populate(string text, TextGenerationSettings settings)
		{
			lineList.Clear();
			// A 100-pixel-wide area at font size 20 gives 100 / 10 = 10 characters a line; Unity
			// measures the font's glyphs instead.
			int perLine = Math.Max(1, (int)(settings.generationExtents.x / Math.Max(1f, settings.fontSize * 0.5f)));
			int start = 0;
			while (start < text.Length)
			{
				lineList.Add(new UILineInfo { startCharIdx = start });
				int newline = text.IndexOf('\n', start);
				int end = Math.Min(text.Length, start + perLine);
				if (newline >= 0 && newline < end)
				{
					start = newline + 1;
					continue;
				}
				if (end < text.Length)
				{
					int space = text.LastIndexOf(' ', end - 1, end - start);
					if (space > start) end = space + 1;
				}
				start = end;
			}
			return true;
		}
	}

	/// <summary>Immediate-mode GUI: controls answer the host's clicks and typing by their label.</summary>
	public static class GUILayout
	{
		static readonly HashSet<string> clicksNow = new HashSet<string>();
		static readonly HashSet<string> clicksNext = new HashSet<string>();
		static readonly Dictionary<string, string> typed = new Dictionary<string, string>();
		static string lastLabel;

		/// <summary>The buttons drawn in the last frame.</summary>
		public static readonly List<string> buttons = new List<string>();
		/// <summary>The labels drawn in the last frame.</summary>
		public static readonly List<string> labels = new List<string>();

		public static void Click(string label) { clicksNext.Add(label); }

		/// <summary>Types into the text field that follows the given label.</summary>
		public static void Type(string label, string text) { typed[label] = text; }

		public static bool Button(string text)
		{
			buttons.Add(text);
			return clicksNow.Remove(text);
		}

		public static void Label(string text)
		{
			labels.Add(text);
			lastLabel = text;
		}

		public static string TextField(string text)
		{
			if (lastLabel != null && typed.TryGetValue(lastLabel, out string value))
			{
				typed.Remove(lastLabel);
				return value;
			}
			return text;
		}

		public static void Space(float pixels) { }

		internal static void BeginFrame()
		{
			buttons.Clear();
			labels.Clear();
			clicksNow.Clear();
			foreach (string c in clicksNext) clicksNow.Add(c);
			clicksNext.Clear();
			lastLabel = null;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		/// <summary>
		/// The text is dropped; Unity keeps it in the attribute's header field.
		/// </summary>
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		/// <summary>
		/// Both bounds are dropped; Unity keeps them in the fields min and max.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class CreateAssetMenuAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public readonly Type m_Type0;

		/// <summary>
		/// Takes one type only; Unity's attribute also has constructors for two and three types.
		/// </summary>
		public RequireComponent(Type type) { m_Type0 = type; }
	}
}

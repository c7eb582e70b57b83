// The host's part: it stands in for the engine's player. It loads the config assets, registers
// the scenes, runs frames on the simulated clock and carries out typed commands:
// click PATH, type PATH TEXT, drag PATH left|right, key KEYCODE, wait SECONDS, look, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RenraVio.Example
{
	public static class Host
	{
		/// <summary>Game time run after each command, in seconds.</summary>
		public const float Slice = 1f;

		public static AppConfig appConfig;
		public static BattleConfig battleConfig;

		/// <summary>Loads the config assets as the engine loads them, and registers the scenes.
		/// Each call is a fresh start of the game on the given data folder.</summary>
		public static void Start(string dataFolder, string serverUrl, string firstScene = "Menu")
		{
			PlayerLoop.Reset();
			Application.persistentDataPath = dataFolder;
			appConfig = LoadAsset<AppConfig>("AppConfig");
			battleConfig = LoadAsset<BattleConfig>("BattleConfig");
			if (serverUrl != null) appConfig.serverUrl = serverUrl;
			PlayerLoop.RegisterScene("Menu", MenuScene.Build);
			PlayerLoop.RegisterScene("Battle", BattleScene.Build);
			PlayerLoop.RegisterScene("Facebook", FacebookScene.Build);
			PlayerLoop.LoadScene(firstScene);
		}

		static T LoadAsset<T>(string name) where T : ScriptableObject
		{
			var asset = ScriptableObject.CreateInstance<T>();
			string file = Path.Combine(UnityEngine.Resources.root, "Config", name + ".json");
			JsonConvert.PopulateObject(File.ReadAllText(file), asset);
			return asset;
		}

		/// <summary>Carries out one command line and returns what it prints.</summary>
		public static string Execute(string line)
		{
			string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return "";
			string verb = parts[0].ToLowerInvariant();
			string rest = parts.Length > 1 ? parts[1].Trim() : "";
			switch (verb)
			{
				case "look":
					return Look();
				case "wait":
					PlayerLoop.Run(float.Parse(rest, CultureInfo.InvariantCulture));
					return "";
				case "key":
					Input.SimulateKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
					break;
				case "click":
					GameObject target = Find(rest);
					if (target != null) EventSystem.Click(target);
					else if (GUILayout.buttons.Contains(rest)) GUILayout.Click(rest);
					else return "Nothing to click at " + rest;
					break;
				case "type":
					int split = rest.IndexOf(' ');
					string path = split < 0 ? rest : rest.Substring(0, split);
					string text = split < 0 ? "" : rest.Substring(split + 1);
					InputField field = Find(path)?.GetComponentInChildren<InputField>();
					if (field != null)
					{
						field.text = text;
						field.onEndEdit.Invoke(text);
					}
					else if (GUILayout.labels.FirstOrDefault(l => l.Trim() == path) is string guiLabel) GUILayout.Type(guiLabel, text);
					else return "No text field at " + path;
					break;
				case "drag":
					string[] dragParts = rest.Split(' ');
					GameObject dragged = Find(dragParts[0]);
					if (dragged == null) return "Nothing to drag at " + dragParts[0];
					float dx = dragParts.Length > 1 && dragParts[1] == "left" ? -300 : 300;
					EventSystem.Drag(dragged, new Vector2(500, 500), new Vector2(500 + dx, 500));
					break;
				default:
					return "Unknown command: " + verb + " (click, type, drag, key, wait, look, quit)";
			}
			PlayerLoop.Run(Slice);
			return "";
		}

		/// <summary>The object at a slash-separated path of names from a root; a trailing #n picks
		/// the n-th of several active siblings with the same name. A path may leave out its start.</summary>
		public static GameObject Find(string path)
		{
			var active = AllActive().ToList();
			return active.FirstOrDefault(go => PathOf(go) == path) ?? active.FirstOrDefault(go => PathOf(go).EndsWith("/" + path));
		}

		static IEnumerable<GameObject> AllActive()
		{
			foreach (var root in Roots())
				foreach (var go in Walk(root))
					yield return go;
		}

		static IEnumerable<GameObject> Roots()
		{
			return PlayerLoop.Roots();
		}

		static IEnumerable<GameObject> Walk(GameObject go)
		{
			if (!go.activeInHierarchy) yield break;
			yield return go;
			foreach (Transform child in go.transform)
				foreach (var inner in Walk(child.gameObject))
					yield return inner;
		}

		public static string PathOf(GameObject go)
		{
			string name = go.name;
			Transform parent = go.transform.parent;
			var siblings = parent == null ? Roots().ToList() : parent.Cast<Transform>().Select(t => t.gameObject).ToList();
			var same = siblings.Where(s => s.activeInHierarchy && s.name == go.name).ToList();
			if (same.Count > 1) name += "#" + (same.IndexOf(go) + 1);
			return parent == null ? name : PathOf(parent.gameObject) + "/" + name;
		}

		/// <summary>The open menu and modals, the sounds playing, the texts shown and the paths that can be clicked.</summary>
		public static string Look()
		{
			var text = new StringBuilder();
			var menus = AllActive().Select(go => go.GetComponent<UIMenu>()).Where(m => m != null).ToList();
			text.AppendLine("menu: " + string.Join(", ", menus.Where(m => !m.IsModal).Select(m => m.Type)));
			text.AppendLine("modals: " + string.Join(", ", menus.Where(m => m.IsModal).Select(m => m.Type)));
			text.AppendLine("playing: " + string.Join(", ", AllActive().SelectMany(go => go.GetComponents<AudioSource>()).Where(s => s.isPlaying).Select(s => s.clip.name)));
			text.AppendLine("texts:");
			foreach (var go in AllActive())
			{
				var label = go.GetComponent<Text>();
				if (label != null && label.enabled && !string.IsNullOrWhiteSpace(label.text))
					text.AppendLine("  " + PathOf(go) + ": " + label.text.Replace("\n", " / "));
			}
			foreach (string label in GUILayout.labels)
				text.AppendLine("  " + label);
			text.AppendLine("fields:");
			foreach (var go in AllActive().Where(g => g.GetComponent<InputField>() != null))
				text.AppendLine("  " + PathOf(go) + ": " + go.GetComponent<InputField>().text);
			text.AppendLine("clickable:");
			foreach (var go in AllActive().Where(IsClickable))
				text.AppendLine("  " + PathOf(go));
			foreach (string button in GUILayout.buttons)
				text.AppendLine("  " + button);
			return text.ToString();
		}

		static bool IsClickable(GameObject go)
		{
			var button = go.GetComponent<Button>();
			if (button != null) return button.isActiveAndEnabled && button.interactable;
			return go.GetComponents<MonoBehaviour>().Any(c => c.isActiveAndEnabled && (c is IPointerClickHandler || c is IPointerDownHandler));
		}
	}
}

// The host's part: a scene of its own with the three social-network example menus.
using System;
using UnityEngine;
using static RenraVio.Example.SceneKit;

namespace RenraVio.Example
{
	public static class FacebookScene
	{
		/// <summary>The menus are internal to the game's assembly; the scene names them by type, as the engine's scene file does.</summary>
		public static void Build()
		{
			foreach (string menu in new[] { "AppEvents", "AppLinks", "Pay" })
			{
				Type type = typeof(GameManager).Assembly.GetType("Facebook.Unity.Example." + menu, true);
				Node(menu).AddComponent(type);
			}
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

namespace RenraVio
{
	/// <summary>
	/// Loads resources by name from Resources/Audio/SFX. A name may have variants: "name", then
	/// "name_1", "name_2" and so on up to the first missing number; all that exist are returned and
	/// the caller picks one. Results are kept, so each name is looked up once.
	/// </summary>
	public class ResourceManager<T> : MonoBehaviour where T : Object
	{
		protected const string RESOURCES_FOLDER = "Audio/SFX/";

		private Dictionary<string, T[]> loadedClips = new Dictionary<string, T[]>();

		/// <summary>
		/// Returns an empty array when no resource has this name.
		/// </summary>
		protected T[] LoadClips(string name)
		{
			T[] clips;
			if (loadedClips.TryGetValue(name, out clips))
			{
				return clips;
			}

			List<T> found = new List<T>();

			T clip = Resources.Load<T>(RESOURCES_FOLDER + name);
			if (clip != null)
			{
				found.Add(clip);
			}

			for (int i = 1; ; i++)
			{
				clip = Resources.Load<T>(RESOURCES_FOLDER + name + "_" + i);
				if (clip == null)
				{
					break;
				}
				found.Add(clip);
			}

			clips = found.ToArray();
			loadedClips[name] = clips;
			return clips;
		}
	}
}

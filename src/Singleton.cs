using UnityEngine;

namespace RenraVio
{
	/// <summary>
	/// Found in the scene on first access and then cached. Null while the scene has no active T.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : Singleton<T>
	{
		private static T instance;

		public static T I
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
				}
				return instance;
			}
		}
	}
}

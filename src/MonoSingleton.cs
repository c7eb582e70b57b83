using UnityEngine;

namespace RenraVio
{
	/// <summary>
	/// One instance of T at a time. The first instance to wake, or the one found in the scene when
	/// I is asked before that, is kept; any later instance, such as the copy a reloaded scene
	/// brings, destroys its own object. Initialise runs once per kept instance, from Awake or from
	/// the first I, whichever comes first.
	/// </summary>
	public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
	{
		private static T instance;

		private bool initialised;

		/// <summary>
		/// Null when no active instance exists.
		/// </summary>
		public static T I
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
					if (instance != null)
					{
						instance.InitialiseOnce();
					}
				}
				return instance;
			}
		}

		private void Awake()
		{
			if (instance != null && instance != this)
			{
				Destroy(gameObject);
				return;
			}

			instance = (T)this;
			InitialiseOnce();
		}

		private void InitialiseOnce()
		{
			if (initialised)
			{
				return;
			}
			initialised = true;

			Initialise();
		}

		protected virtual void Initialise()
		{
		}
	}
}

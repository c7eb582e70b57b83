/*
 * Loads a scene asynchronously in a coroutine and, once the load operation completes, raises
 * onSceneLoaded through Trigger.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RenraVio
{
	public class SceneManager : MonoSingleton<SceneManager>
	{
		public Action onSceneLoaded;

		public void LoadScene( string sceneName )
		{
			StartCoroutine( LoadSceneCO( sceneName ) );
		}

		public IEnumerator LoadSceneCO( string sceneName )
		{
			AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync( sceneName );
			yield return async;
			onSceneLoaded.Trigger();
		}
	}
}

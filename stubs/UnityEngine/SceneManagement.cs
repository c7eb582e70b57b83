// Stand-in for the engine's scene loading: the host registers a builder per scene name
// (PlayerLoop.RegisterScene); a load replaces the current scene at the end of the frame.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var operation = new AsyncOperation();
			PlayerLoop.QueueSceneLoad(sceneName, operation);
			return operation;
		}
	}
}

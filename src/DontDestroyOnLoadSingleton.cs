namespace RenraVio
{
	/// <summary>
	/// A MonoSingleton whose object is kept across scene loads. A reloaded scene's copy destroys
	/// itself, so the kept object stays the only one.
	/// </summary>
	public class DontDestroyOnLoadSingleton<T> : MonoSingleton<T> where T : DontDestroyOnLoadSingleton<T>
	{
		protected override void Initialise()
		{
			base.Initialise();
			DontDestroyOnLoad(gameObject);
		}
	}
}

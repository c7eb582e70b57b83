/*
 * Declares an empty class whose behaviour comes from its singleton base.
 */
namespace RenraVio
{
	public class Statics : DontDestroyOnLoadSingleton<Statics>
	{
	}
}

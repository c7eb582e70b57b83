// The host's part: builds the "Battle" scene with the battle managers and views.
namespace RenraVio.Example
{
	public static class BattleScene
	{
		public static void Build()
		{
		}
	}
}

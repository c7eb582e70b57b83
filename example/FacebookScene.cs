// The host's part: a scene of its own with the three social-network example menus.
namespace RenraVio.Example
{
	public static class FacebookScene
	{
		public static void Build()
		{
		}
	}
}

/*
 * Starts the server and the game, waits for the game data, then checks values read from the
 * sheets: an element label, a unit entry, the starting team's order and a localized name.
 */
using System.Linq;
using RenraVio.Battle;
using Xunit;

namespace RenraVio.Tests
{
	public class DataTests
	{
		[Fact]
		public void GameDataLoadsAtStart()
		{
			TestGame.StartServer();
			TestGame.Start();
			TestGame.RunUntil(() => GameManager.I.Loaded, 60, "the game data");
			DataManager data = DataManager.I;
			Assert.Equal("Fire", data.collectionManager.GetLabelValue("element", data.collectionManager.GetItem("Karak")));
			Assert.Contains(data.unitManager.UnitDatas, u => u.ItemKey == "Zefyr");
			Assert.Equal(new[] { "Karak", "Koga", "Zefyr" }, data.teamManager.PlayerTeam.Units.Select(u => u.ItemKey));
			Assert.Equal("Karak", Localization.GetText("name_Karak"));
		}
	}
}

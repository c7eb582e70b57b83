using System.Linq;
using RenraVio.Battle;
using Xunit;

namespace RenraVio.Tests
{
	public class DataTests
	{
		static void StartAndLoad(string folder)
		{
			TestGame.Start(folder);
			TestGame.RunUntil(() => GameManager.I.Loaded, 60, "the game data");
		}

		[Fact]
		public void GameDataLoadsAtStart()
		{
			TestGame.StartServer();
			StartAndLoad(null);
			DataManager data = DataManager.I;
			Assert.Equal("Fire", data.collectionManager.GetLabelValue("element", data.collectionManager.GetItem("Karak")));
			Assert.Contains(data.unitManager.UnitDatas, u => u.ItemKey == "Zefyr");
			Assert.True(data.unitManager.UnitDatasPlusDummy.Count == data.unitManager.UnitDatas.Count + 1);
			Assert.Equal(new[] { "Karak", "Koga", "Zefyr" }, data.teamManager.PlayerTeam.Units.Select(u => u.ItemKey));
			Assert.Equal(3, ConfigManager.AppConfig.nChallengesBeforeRepeat);
			Assert.Equal("Karak", Localization.GetText("name_Karak"));
		}

		[Fact]
		public void SavedDumpWinsOverTheShippedSheetAtTheNextStart()
		{
			TestGame.StartServer();
			string folder = TestGame.NewDataFolder();
			StartAndLoad(folder);
			SheetDataManager sheets = SheetDataManager.I;
			string dump = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Sheets/Collection").text.TrimEnd()
				+ "\nNewcomer\tSelmebex\tNC\tFire\tx\t\tx\tx\t\t\t\n";
			sheets.LoadFromDump(sheets.CollectionSheet, dump);
			sheets.SaveLocal();

			StartAndLoad(folder);
			Assert.True(DataManager.I.collectionManager.HasItem("Newcomer"));
			StartAndLoad(null);
			Assert.False(DataManager.I.collectionManager.HasItem("Newcomer"));
		}
	}
}

using System.Linq;
using RenraVio.Battle;
using RenraVio.Example;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RenraVio.Tests
{
	/// <summary>Job 16: the tutorial, and its steps' triggers.</summary>
	public class TutorialTests
	{
		/// <summary>The text the tutorial panel shows, or null when it is hidden.</summary>
		static string Prompt()
		{
			GameObject text = Host.Find("TutorialPanel/TextBox/Text");
			return text == null ? null : text.GetComponent<Text>().text;
		}

		static void Follow(string prompt, string path)
		{
			PlayerLoop.RunUntil(() => Prompt() == prompt, 30);
			System.Console.WriteLine(Host.Look());
			TestGame.Click(path);
		}

		[Fact]
		public void StartTutorialButtonRestartsItFromTrainingAfterAConfirmation()
		{
			TestGame.StartServer();
			TestGame.EnterAsGuest();
			Application.logMessageReceived += (m, st, t) => { if (m.StartsWith("Tutorial") || t != LogType.Log) System.Console.WriteLine(m + st); };
			TestGame.Click("MainMenu/TrainingButton");
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.PreMatch) && !UIManager.I.IsAnyModalOpen(), 30, "the pre-match");
			TestGame.Click("PreMatch/Options/StartTutorialButton");
			TestGame.Click("UserConfirmation/buttonReject");
			Assert.False(DataManager.I.profileManager.IsTutorial);
			TestGame.Click("PreMatch/Options/StartTutorialButton");
			TestGame.Click("UserConfirmation/buttonAccept");
			Follow("This is your team. Tap a unit to change it.", "PreMatch/PlayerTeam/Slot2/Unit(Clone)/CardSlot/Card(Clone)");
			Assert.Equal(MatchType.Tutorial, DataManager.I.matchManager.MatchConfig.MatchType);
			Follow("Pick a unit from the list to join your team.", "ManageTeam/UnitScroll/UnitList/Unit(Clone)#2/CardSlot/Card(Clone)");
			System.Console.WriteLine(Host.Look());
		}
	}
}

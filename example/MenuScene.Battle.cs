// The host's part: the menus around a battle — BattleScreen (its UILoadMatch starts the battle
// flow each time it shows), the BattleLoading modal, the PauseScreen modal and MatchEnd with the
// experience of each unit and the recap.
using RenraVio.UI;
using UnityEngine;
using static RenraVio.Example.SceneKit;

namespace RenraVio.Example
{
	public static partial class MenuScene
	{
		static partial void BuildBattleMenus(Transform root)
		{
			Node("LoadMatch", Menu(root, UIMenuType.BattleScreen).transform).AddComponent<UILoadMatch>();
			Label(Menu(root, UIMenuType.BattleLoading, true).transform, "Text", "UI_loading");

			// The pause buttons act at once: the battle's time stands still behind them.
			UIMenu pause = Menu(root, UIMenuType.PauseScreen, true);
			pause.gameObject.AddComponent<UIPauseMenu>();
			Label(pause.transform, "Title", "UI_pause_title");
			var resume = Child<UIResumeButton>(pause.transform, "ResumeButton");
			resume.actionDelay = 0;
			resume.androidBackTriggered = true;
			Label(resume.transform, "Text", "UI_pause_resume");
			var quit = Child<UIQuitMatchButton>(pause.transform, "QuitButton");
			quit.actionDelay = 0;
			Label(quit.transform, "Text", "UI_pause_quit");

			var matchEnd = Add<UIMatchEnd>(Menu(root, UIMenuType.MatchEnd).gameObject);
			var winLose = Add<UIWinLoseSwitch>(Node("Result", matchEnd.transform));
			Label(winLose.winGO.transform, "Text", "UI_battle_victory");
			Label(winLose.loseGO.transform, "Text", "UI_battle_defeat");

			// One slot per team member; each spawns a copy of the unit template.
			Transform team = matchEnd.uiTeam.transform;
			team.SetParent(matchEnd.xpGainPanel.transform);
			var unitTemplate = Child<UIUnitEndMatch>(team, "UnitTemplate", false);
			for (int i = 1; i <= 3; i++)
				Child<UIPrefabSlot>(team, "Unit" + i).prefab = unitTemplate.gameObject;

			UIEndMatchRecap recap = matchEnd.recap;
			recap.transform.SetParent(matchEnd.recapPanel.transform);
			recap.uiScore.textUI.gameObject.AddComponent<Animation>();
			Label(recap.uiScore.transform, "Label", "UI_matchend_score");
			Label(recap.uiChallengeLevel.transform, "Label", "UI_matchend_challenge");
			recap.shardsGainText.transform.SetParent(recap.shardsGainPanel.transform);
			Label(recap.shardsGainPanel.transform, "Label", "UI_matchend_shards");
			var next = Child<UIShowMenuButton>(matchEnd.recapPanel.transform, "ContinueButton");
			next.menuType = UIMenuType.MainMenu;
			Label(next.transform, "Text", "UI_continue");
		}
	}
}

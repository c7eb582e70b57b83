// The host's part: the arena buttons on the main menu, the pre-match screen (both teams, the
// difficulty, the challenge title, the fight button), the challenge intro and the team screen,
// as the "Menu" scene holds them. ChallengeScreen and ManageTeam are modals over PreMatch: the
// code closes them with CloseLatestModal, and the team row they act on stays PreMatch's.
using System.Linq;
using RenraVio.Battle;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;
using static RenraVio.Example.SceneKit;

namespace RenraVio.Example
{
	public static partial class MenuScene
	{
		/// <summary>
		/// Adds the combat and training buttons to the main menu, then builds PreMatch, the
		/// ChallengeScreen modal and ManageTeam around one shared card template and one shared unit
		/// template.
		/// </summary>
		static partial void BuildPreMatchMenus(Transform root)
		{
			Transform mainMenu = MenuOf(root, UIMenuType.MainMenu);
			// Both buttons open PreMatch and differ only in match type and label.
			ArenaButton(mainMenu, "ArenaButton", MatchType.Random, "UI_action_combat");
			ArenaButton(mainMenu, "TrainingButton", MatchType.Training, "UI_action_training");

			// The unit and card prefabs, kept hidden; UIPrefabSlot and UIUnitList copy them.
			Transform templates = Node("Templates", root, false).transform;
			// The card and unit are active themselves, but they stay hidden because their
			// Templates parent is inactive.
			GameObject card = Child<UICard>(templates, "Card").gameObject;
			UIUnitButton unitTemplate = Unit(templates, card, true);

			UIMenu preMatchMenu = Menu(root, UIMenuType.PreMatch);
			Transform preMatchTr = preMatchMenu.transform;
			// Both teams copy the same unit template; only TeamLevel's isEnemy flag tells them
			// apart.
			UITeam playerTeam = Team(preMatchTr, "PlayerTeam", unitTemplate.gameObject, false);
			UITeam enemyTeam = Team(preMatchTr, "EnemyTeam", unitTemplate.gameObject, true);
			UIChallangeTitle title = ChallengeTitle(preMatchTr);
			GameObject options = Node("Options", preMatchTr);
			var difficulty = Child<UIMatchDifficulty>(options.transform, "Difficulty");
			// The cycle buttons do nothing of their own; their action is the difficulty's
			// CycleLeft or CycleRight.
			Child<UIGenericButton>(difficulty.transform, "CycleLeft").onPerformAction += difficulty.CycleLeft;
			Child<UIGenericButton>(difficulty.transform, "CycleRight").onPerformAction += difficulty.CycleRight;
			var startTutorial = Child<UIStartTutorialButton>(options.transform, "StartTutorialButton");
			startTutorial.startTutorialGroup.autoStart = false;
			GameObject buttons = Node("Buttons", preMatchTr);
			// Fight opens BattleScreen, whose UILoadMatch starts the battle flow when it shows.
			Child<UIShowMenuButton>(buttons.transform, "FightButton").menuType = UIMenuType.BattleScreen;
			var back = BackButton(preMatchTr, UIMenuType.MainMenu);

			// UIPreMatch is added last and wired by hand, because every part it points to must
			// already exist.
			var preMatch = preMatchMenu.gameObject.AddComponent<UIPreMatch>();
			preMatch.playerTeamUI = playerTeam;
			preMatch.enemyTeamUI = enemyTeam;
			preMatch.uiChallangeTitle = title;
			preMatch.uiMatchDifficulty = difficulty;
			preMatch.uiStartTutorialButton = startTutorial;
			preMatch.optionsUI = options;
			preMatch.buttonsUI = buttons;
			preMatch.backButton = back;

			UIMenu challengeMenu = Menu(root, UIMenuType.ChallengeScreen, true);
			challengeMenu.gameObject.AddComponent<UIAutoClosingModal>();
			// The challenge modal gets its own ChallengeTitle, separate from the one on PreMatch.
			challengeMenu.gameObject.AddComponent<UIChallangeScreen>().uiChallangeTitle = ChallengeTitle(challengeMenu.transform);

			// The card template is passed on so the team screen's unit buttons carry the same card
			// as PreMatch's slots.
			BuildManageTeam(root, playerTeam, card);
		}

		static void ArenaButton(Transform parent, string name, MatchType matchType, string labelKey)
		{
			var button = Child<UIEnterArenaButton>(parent, name);
			button.menuType = UIMenuType.PreMatch;
			button.matchType = matchType;
			Label(button.transform, "Label", labelKey);
		}

		/// <summary>A unit button holding a slot for its card.</summary>
		static UIUnitButton Unit(Transform parent, GameObject card, bool active)
		{
			// The active flag decides whether the button starts shown; the list template passes
			// false so that only its copies appear.
			var unit = Child<UIUnitButton>(parent, "Unit", active);
			Node("CardSlot", unit.transform).AddComponent<UIPrefabSlot>().prefab = card;
			return unit;
		}

		static UITeam Team(Transform parent, string name, GameObject unitTemplate, bool isEnemy)
		{
			var team = Child<UITeam>(parent, name);
			// Three slots, Slot1 to Slot3, each spawning a copy of the unit template.
			for (int i = 1; i <= 3; i++)
				Node("Slot" + i, team.transform).AddComponent<UIPrefabSlot>().prefab = unitTemplate;
			Child<UITeamLevel>(team.transform, "TeamLevel").isEnemy = isEnemy;
			return team;
		}

		static UIChallangeTitle ChallengeTitle(Transform parent)
		{
			var title = Child<UIChallangeTitle>(parent, "ChallengeTitle");
			Child<Text>(title.transform, "Text");
			return title;
		}

		static void BuildManageTeam(Transform root, UITeam playerTeam, GameObject card)
		{
			UIMenu menu = Menu(root, UIMenuType.ManageTeam, true);
			menu.gameObject.AddComponent<Animation>();
			var manageTeam = menu.gameObject.AddComponent<UITeamManagement>();
			manageTeam.playerTeam = playerTeam;
			manageTeam.autoScrollSpeed = 4;

			manageTeam.scrollRect = Child<ScrollRect>(menu.transform, "UnitScroll");
			// The unit list is made the scroll rect's content, and its item template is an
			// inactive unit button placed inside the list.
			manageTeam.unitList = Node("UnitList", manageTeam.scrollRect.transform).AddComponent<UIUnitList>();
			manageTeam.unitList.collectionItemButtonPrefab = Unit(manageTeam.unitList.transform, card, false);
			manageTeam.scrollRect.content = (RectTransform)manageTeam.unitList.transform;

			var contextual = manageTeam.contextualUnitMenu = Node("ContextualMenu", menu.transform).AddComponent<UIContextualUnitMenu>();
			contextual.infoButtonGO = Child<UIGenericButton>(contextual.transform, "InfoButton").gameObject;
			// The use and replace buttons are the same components for the contextual menu, which
			// holds their objects, and for the team manager, which holds the buttons.
			contextual.useButtonGO = (manageTeam.useButton = Child<UIGenericButton>(contextual.transform, "UseButton")).gameObject;
			contextual.replaceButtonGO = (manageTeam.replaceButton = Child<UIGenericButton>(contextual.transform, "ReplaceButton")).gameObject;
			manageTeam.closeButton = Child<UIGenericButton>(menu.transform, "CloseButton");
			manageTeam.closeButton.androidBackTriggered = true;
			// Fill runs last so it only fills the references not set above.
			Fill(manageTeam);
		}
	}
}

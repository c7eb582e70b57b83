// The host's part: the tutorial as the "Menu" scene holds it — the panel that dims the screen and
// shows each step's text (kept with the TutorialController in Statics, so it outlives the battle
// scene), and the steps: a welcome on the main menu that leads into the arena, the team screen's
// steps on PreMatch and ManageTeam, ending with the fight button, and (built into the "Battle"
// scene) the steps of the tutorial battle.
using System.Linq;
using RenraVio.Battle.UI;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;
using static RenraVio.Example.SceneKit;

namespace RenraVio.Example
{
	public static partial class MenuScene
	{
		static partial void BuildTutorial(Transform root)
		{
			Transform mainMenu = MenuOf(root, UIMenuType.MainMenu);
			var preMatch = MenuOf(root, UIMenuType.PreMatch).GetComponent<UIPreMatch>();
			var manageTeam = MenuOf(root, UIMenuType.ManageTeam).GetComponent<UITeamManagement>();

			// After the team screen: back on PreMatch, the fight button.
			TutorialGroup play = Group(preMatch.transform, "TutorialPlay", false);
			Step(play, "Play", "tutorial_play", TutorialTrigger.Custom).gameObject
				.AddComponent<PlayBattleTutorialLogic>().button = preMatch.buttonsUI.GetComponentInChildren<UIShowMenuButton>(true);

			// On ManageTeam, registered when it first opens during the tutorial: put the unit from
			// the list in place of the training unit, then close.
			TutorialGroup team = Group(manageTeam.transform, "Tutorial", true);
			Step(team, "UnitList", "tutorial_unitlist", TutorialTrigger.Custom).gameObject
				.AddComponent<ReactToUnitButtonTutorialLogic>().key = "Koga";
			Step(team, "Use", "tutorial_use", TutorialTrigger.Custom).gameObject
				.AddComponent<ReactToButtonTutorialLogic>().button = manageTeam.useButton;
			var swap = Step(team, "Swap", "tutorial_swap", TutorialTrigger.Custom).gameObject.AddComponent<ReactToUnitButtonTutorialLogic>();
			swap.key = Host.appConfig.trainingUnitKey;
			swap.getFromTeam = true;
			var close = Step(team, "Close", "tutorial_close", TutorialTrigger.Custom).gameObject.AddComponent<ReactToButtonAndStartGroupTutorialLogic>();
			close.button = manageTeam.closeButton;
			close.groupToStart = play;

			// On PreMatch, started by the welcome step or by the start-tutorial button: the team,
			// whose units open ManageTeam.
			TutorialGroup preMatchGroup = Group(preMatch.transform, "Tutorial", false);
			Step(preMatchGroup, "Team", "tutorial_team", TutorialTrigger.ClickAnywhere);
			Object.Destroy(preMatch.uiStartTutorialButton.startTutorialGroup.gameObject);
			preMatch.uiStartTutorialButton.startTutorialGroup = preMatchGroup;

			// On the main menu of a profile in the tutorial: the welcome, leading into the arena.
			TutorialGroup welcome = Group(mainMenu, "Tutorial", true);
			welcome.gameObject.AddComponent<UICheckStartTutorial>();
			var arena = Step(welcome, "Welcome", "tutorial_welcome", TutorialTrigger.Custom).gameObject.AddComponent<ReactToButtonAndStartGroupTutorialLogic>();
			arena.button = mainMenu.GetComponentsInChildren<UIEnterArenaButton>(true).First(b => b.name == "ArenaButton");
			arena.groupToStart = preMatchGroup;
		}

		/// <summary>The battle's steps, on the battle interface, registered when the "Battle"
		/// scene starts during the tutorial. Each battle step holds the fight while it shows.</summary>
		public static void BuildBattleTutorial(UIBattlePanel panel)
		{
			TutorialGroup battle = Group(panel.transform.parent, "Tutorial", true);
			var start = Step(battle, "BattleStart", "tutorial_battle_start", TutorialTrigger.Timed);
			start.gameObject.AddComponent<BattleStartTutorialLogic>();
			start.duration = 3;
			// The power and focus steps act on team slot 0 and the first portrait: Karak, whom their
			// texts name.
			Step(battle, "NormalPower", "tutorial_normal_power", TutorialTrigger.Custom).gameObject.AddComponent<NormalPowerTutorialLogic>();
			Step(battle, "StrongPower", "tutorial_strong_power", TutorialTrigger.Custom).gameObject.AddComponent<StrongPowerTutorialLogic>();
			Step(battle, "Rotation", "tutorial_rotation", TutorialTrigger.Custom).gameObject.AddComponent<RotationTutorialLogic>();
			Step(battle, "RotationSwipe", "tutorial_rotation_swipe", TutorialTrigger.Custom).gameObject.AddComponent<RotationSwipeTutorialLogic>();
			Step(battle, "Focus1", "tutorial_focus1", TutorialTrigger.ClickAnywhere).gameObject.AddComponent<Focus1TutorialLogic>();
			Step(battle, "Focus2", "tutorial_focus2", TutorialTrigger.Custom).gameObject.AddComponent<Focus2TutorialLogic>();
			Step(battle, "Hyperbeast", "tutorial_hyperbeast", TutorialTrigger.Custom).gameObject.AddComponent<HyperbeastTutorialLogic>();
			Step(battle, "End1", "tutorial_end1", TutorialTrigger.ClickAnywhere).gameObject.AddComponent<End1BattleTutorialLogic>();
			// Timed, to be over before the battle flow finishes the tutorial and leaves the scene.
			var end2 = Step(battle, "End2", "tutorial_end2", TutorialTrigger.Timed);
			end2.gameObject.AddComponent<End2BattleTutorialLogic>();
			end2.startDelay = 0;
		}

		/// <summary>The panel the controller shows the steps on: four dimming rectangles around
		/// the shown area, a text box and a tip.</summary>
		static void BuildTutorialPanel(TutorialController controller)
		{
			var panel = Node("TutorialPanel", controller.transform, false).AddComponent<UITutorialPanel>();
			((RectTransform)panel.transform).sizeDelta = new Vector2(1334, 750);
			panel.bgTop = Area(panel.transform, "DimTop");
			panel.bgBot = Area(panel.transform, "DimBottom");
			panel.bgLeft = Area(panel.transform, "DimLeft");
			panel.bgRight = Area(panel.transform, "DimRight");
			panel.textAreaRect = Area(panel.transform, "TextBox");
			Child<Text>(panel.textAreaRect, "Text");
			panel.tipAreaRect = Area(panel.transform, "Tip");
			controller.tutorialPanel = panel;
		}

		static TutorialGroup Group(Transform parent, string name, bool autoStart)
		{
			var group = Node(name, parent).AddComponent<TutorialGroup>();
			group.autoStart = autoStart;
			return group;
		}

		/// <summary>One step: the area it shows, where its text and tip go, its text and how it
		/// ends. Its logic, if any, sits on the step itself.</summary>
		static TutorialInstance Step(TutorialGroup group, string name, string key, TutorialTrigger exit)
		{
			var step = Node(name, group.transform).AddComponent<TutorialInstance>();
			step.localizationKey = key;
			step.exitTrigger = exit;
			step.shownArea = Area(step.transform, "ShownArea");
			step.textArea = Area(step.transform, "TextArea");
			step.tipArea = Area(step.transform, "TipArea");
			return step;
		}

		static RectTransform Area(Transform parent, string name)
		{
			GameObject area = Node(name, parent);
			area.AddComponent<Image>();
			return (RectTransform)area.transform;
		}
	}
}

// The host's part: builds the "Battle" scene as the game's scene holds it — the cameras, the
// battle managers, the arena with its six slots and the unit view template, and the battle
// interface (head panels, avatars, focus bar, rotate, hyper beast and pause buttons, the swipe
// area, the debug buttons, the intro, focus and hyper beast overlays and the win or lose panel),
// and, as the Menu scene, the Statics and the interface root, so that the game starts here too.
using RenraVio.Battle;
using RenraVio.Battle.UI;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static RenraVio.Example.SceneKit;

namespace RenraVio.Example
{
	public static class BattleScene
	{
		public static void Build()
		{
			MenuScene.BuildStaticsAndInterface();
			Node("EventSystem").AddComponent<EventSystem>();
			Camera camera3D = Node("Main Camera").AddComponent<Camera>();
			camera3D.transform.position = new Vector3(0, 2, -10);
			Camera cameraOrtho = Node("Ortho Camera").AddComponent<Camera>();
			cameraOrtho.transform.position = new Vector3(0, 0, -10);

			// The test battle's teams, run when the game starts in this scene.
			var battleManager = Node("BattleManager").AddComponent<BattleManager>();
			battleManager.playerTeamTest = TestTeam("Karak", "Koga", "Zefyr");
			battleManager.enemyTeamTest = TestTeam("Gredd", "Voidus", "Kratus");

			// The attack spots are measured on screen from an example slot to three hand-placed
			// pivots: melee one unit in front of it, ranged three, back one behind.
			var positioner = Add<BattlePositioner>(Node("BattlePositioner"));
			positioner.camera3D = camera3D;
			positioner.cameraOrtho = cameraOrtho;
			positioner.battleTargetExampleSlotTr.position = new Vector3(2.5f, 0, 1);
			positioner.battleMeeleePivotTr.position = new Vector3(1.5f, 0, 1);
			positioner.battleRangedPivotTr.position = new Vector3(-0.5f, 0, 1);
			positioner.battleBackPivotTr.position = new Vector3(3.5f, 0, 1);

			var view = BuildArena();
			UIBattlePanel panel = BuildInterface(view);
			view.uiBattlePanel = panel;
			Fill(view);
			MenuScene.BuildBattleTutorial(panel);
		}

		/// <summary>Level 1 units, named by their battle sprites.</summary>
		static TeamDefinition TestTeam(params string[] keys)
		{
			var team = new TeamDefinition { unitDefinitions = new UnitDefinition[keys.Length] };
			for (int i = 0; i < keys.Length; i++)
				team.unitDefinitions[i] = new UnitDefinition { battleSprite = DataLoader.LoadUnitBattleSprite(keys[i]), level = 1 };
			return team;
		}

		/// <summary>The arena: six slots (the player's 0-2 on the left, the enemy's 3-5 on the
		/// right, slot 1 and 4 in the centre), the unit view template and the arena looks.</summary>
		static BattleManagerView BuildArena()
		{
			GameObject arena = Node("Arena");
			Transform slots = Node("Slots", arena.transform).transform;
			for (int i = 0; i < 6; i++)
			{
				var slot = Child<BattleArenaSlot>(slots, "Slot" + i);
				slot.slotIndex = i;
				slot.position = i < 3 ? BattlePosition.Left : BattlePosition.Right;
				int side = i % 3;
				slot.transform.position = new Vector3((i < 3 ? -1 : 1) * (3 - 0.5f * side), 1 - side, 2 - side);
			}

			GameObject unit = Node("UnitView", arena.transform);
			unit.AddComponent<Animator>();
			unit.AddComponent<SplatBillboard>();
			var unitView = Add<BattleUnitView>(unit);
			unitView.unitImageGo.transform.SetParent(unitView.unitVisuals.transform);
			unitView.unitImageGo.AddComponent<SpriteRenderer>();

			var battleArena = Add<BattleArena>(Node("BattleArena", arena.transform));
			foreach (Element element in new[] { Element.Neutral, Element.Fire, Element.Ice, Element.Wind, Element.Rock })
			{
				battleArena.arenaDatas.Add(new BattleArenaData
				{
					element = element,
					skyOffset = 0.2f * battleArena.arenaDatas.Count,
					groundMaterial = new Material { name = "Ground" + element },
				});
			}

			var view = arena.AddComponent<BattleManagerView>();
			view.unitViewPrefab = unitView;
			view.battleArena = battleArena;
			return view;
		}

		/// <summary>The battle interface. A button reads the menu it sits in, so the interface is a
		/// menu of its own, apart from the interface root's menus.</summary>
		static UIBattlePanel BuildInterface(BattleManagerView view)
		{
			var hud = Child<UIMenu>(null, "BattleUI");
			hud.Type = UIMenuType.BattleScreen;

			GameObject panelGo = Node("BattlePanel", hud.transform);
			var panel = panelGo.AddComponent<UIBattlePanel>();
			panel.uiUnitHeadPanelPrefab = BuildHeadPanel(panelGo.transform);

			panel.uiAboveActions = Node("TopBar", panelGo.transform).GetComponent<RectTransform>();
			GameObject focusBar = Node("FocusBar", panel.uiAboveActions);
			focusBar.AddComponent<Animator>();
			panel.uiTeamFocusBar = Add<UITeamFocusBar>(focusBar);

			panel.uiBelowActions = Node("Actions", panelGo.transform).GetComponent<RectTransform>();
			GameObject avatar = Node("Avatar", panel.uiBelowActions);
			Child<UIUnitBattleAvatarButton>(avatar.transform, "PowerButton");
			panel.UiUnitBattleAvatarPrefab = Add<UIUnitBattleAvatar>(avatar);
			var clockwise = Child<UIRotateButton>(panel.uiBelowActions, "RotateClockwise");
			clockwise.direction = RotationDirection.Clockwise;
			var counterClockwise = Child<UIRotateButton>(panel.uiBelowActions, "RotateCounterClockwise");
			counterClockwise.direction = RotationDirection.CounterClockwise;
			panel.rotateButtons = new UIRotateButton[] { clockwise, counterClockwise };
			panel.hyperbeastButton = Child<UIHyperBeastButton>(panel.uiBelowActions, "HyperBeastButton");

			var pause = Child<UIShowMenuButton>(panelGo.transform, "PauseButton");
			pause.menuType = UIMenuType.PauseScreen;
			pause.androidBackTriggered = true;
			panel.pauseButton = pause;

			panel.swipeArea = Node("SwipeArea", panelGo.transform);
			panel.swipeArea.AddComponent<SwipeDetector>();
			panel.swipeArea.AddComponent<SwipeRotation>();

			// The debug buttons: copies of a template button, one per action.
			GameObject debugButton = Node("Button", Node("DebugActions", hud.transform).transform);
			debugButton.AddComponent<Image>();
			debugButton.AddComponent<Button>();
			Child<Text>(debugButton.transform, "Text");
			debugButton.transform.parent.gameObject.AddComponent<BattleActionsManager>().buttonPrefabGo = debugButton;

			view.introBattlePanel = Node("IntroPanel", hud.transform);
			view.startBattlePanel = Node("StartPanel", hud.transform);
			view.endBattlePanel = Node("EndPanel", hud.transform, false);
			var winLose = Add<UIWinLoseSwitch>(view.endBattlePanel);
			Label(winLose.winGO.transform, "Text", "UI_battle_victory");
			Label(winLose.loseGO.transform, "Text", "UI_battle_defeat");
			view.winloseAnimator = view.endBattlePanel.AddComponent<Animation>();

			GameObject intro = Node("SpecialIntro", hud.transform, false);
			intro.AddComponent<Animation>();
			view.uiSpecialIntro = intro.AddComponent<UISpecialIntro>();
			view.uiSpecialIntro.unitPortraitImages = new Image[6];
			view.uiSpecialIntro.backgroundImages = new Image[6];
			for (int i = 0; i < 6; i++)
			{
				Transform portrait = Node("Unit" + i, intro.transform).transform;
				view.uiSpecialIntro.backgroundImages[i] = Child<Image>(portrait, "Background");
				view.uiSpecialIntro.unitPortraitImages[i] = Child<Image>(portrait, "Portrait");
			}
			GameObject focus = Node("FocusAttack", hud.transform, false);
			focus.AddComponent<Animation>();
			view.uiFocusAttack = Add<UIFocusAttack>(focus);
			GameObject hyperBeast = Node("HyperBeastAttack", hud.transform, false);
			hyperBeast.AddComponent<Animation>();
			view.uiHyperBeastAttack = Add<UIHyperBeastAttack>(hyperBeast);

			return panel;
		}

		/// <summary>The head panel template: the unit's status text (health, attack and power, as
		/// the panel writes it each frame), its health bar, the AI's thoughts and the damage text
		/// template whose copies show each hit.</summary>
		static UIUnitHeadPanel BuildHeadPanel(Transform parent)
		{
			GameObject head = Node("HeadPanel", parent);
			var headPanel = head.AddComponent<UIUnitHeadPanel>();
			headPanel.debugTextUI = Child<Text>(head.transform, "Status");
			headPanel.uiAIDebugText = Child<UIAIDebugText>(head.transform, "AIDebugText");
			headPanel.uiDamageText = Child<UIDamageText>(head.transform, "DamageText");
			headPanel.uiDamageText.baseDamage.gameObject.AddComponent<GradientColor>();
			Fill(headPanel);
			return headPanel;
		}
	}
}

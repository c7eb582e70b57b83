// The host's part: builds the "Menu" scene as the game's scene holds it — the Statics root with
// the managers the code reaches as singletons, and the interface root with one UIMenu per menu
// type, each holding the screen components that read from it.
using System;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static RenraVio.Example.SceneKit;

namespace RenraVio.Example
{
	public static partial class MenuScene
	{
		/// <summary>
		/// Statics come first, because BuildInterface ends by reaching into them for the UISession.
		/// The EventSystem and camera are built only here, not by BuildStaticsAndInterface.
		/// </summary>
		public static void Build()
		{
			Transform statics = BuildStatics();
			Node("EventSystem").AddComponent<EventSystem>();
			Node("Main Camera").AddComponent<Camera>();
			BuildInterface(statics);
		}

		/// <summary>The Statics and the interface root, which the Battle scene holds too, so that
		/// it starts on its own; when the kept ones exist, its copies destroy themselves.</summary>
		public static void BuildStaticsAndInterface()
		{
			BuildInterface(BuildStatics());
		}

		static void BuildInterface(Transform statics)
		{
			UIManager ui = Add<UIManager>(Node("UI"));
			ui.startMenuType = UIMenuType.LogoScreen;
			ui.transitionDuration = 0.3f;
			Transform root = ui.transform;

			// Order matters here. Later parts find menus through MenuOf, which takes the first
			// UIMenu of a type and throws when there is none. So MainMenu is made before
			// BuildMainMenu, and BuildTutorial runs after the menus it reads.
			BuildStartMenus(root);
			BuildModals(root);
			Menu(root, UIMenuType.MainMenu);
			BuildMainMenu(root);
			BuildCollectionMenus(root);
			BuildUnlockMenus(root);
			BuildPreMatchMenus(root);
			BuildBattleMenus(root);
			BuildSettingsMenus(root);
			BuildTutorial(root);
			// Every other menu type except NONE gets an empty hidden menu. HasChild compares
			// direct children's names with the type name, so menus the parts built are not
			// doubled, since Menu names each after its type.
			foreach (UIMenuType type in Enum.GetValues(typeof(UIMenuType)))
				if (type != UIMenuType.NONE && !HasChild(root, type.ToString())) Menu(root, type);

			// Passing true finds the unlock screen even though Menu builds its menu inactive.
			statics.GetComponentInChildren<UISession>().unlockScreen = root.GetComponentInChildren<UIUnlockScreen>(true);
		}

		// Each part of the interface is built in its own file.
		static partial void BuildMainMenu(Transform root);
		static partial void BuildCollectionMenus(Transform root);
		static partial void BuildUnlockMenus(Transform root);
		static partial void BuildPreMatchMenus(Transform root);
		static partial void BuildBattleMenus(Transform root);
		static partial void BuildSettingsMenus(Transform root);
		static partial void BuildTutorial(Transform root);

		static Transform BuildStatics()
		{
			GameObject statics = Node("Statics");
			statics.AddComponent<Statics>();
			// ConfigManager gets the host's configs as soon as it is made, before the other
			// managers are added.
			var config = Child<ConfigManager>(statics.transform, "ConfigManager");
			config.appConfig = Host.appConfig;
			config.battleConfig = Host.battleConfig;
			Child<GameManager>(statics.transform, "GameManager");
			Child<DataManager>(statics.transform, "DataManager");
			Child<SheetDataManager>(statics.transform, "SheetDataManager");
			Child<SceneManager>(statics.transform, "SceneManager");
			Child<UILoginHandler>(statics.transform, "UILoginHandler");
			BuildTutorialPanel(Node("TutorialController", statics.transform).AddComponent<TutorialController>());
			Child<Battle.BattleFlowManager>(statics.transform, "BattleFlowManager");
			Node("UISession", statics.transform).AddComponent<UISession>();
			// The looping AudioSource goes on first, so MusicManager is added with Add to the same
			// object rather than to a new child.
			GameObject music = Node("MusicManager", statics.transform);
			music.AddComponent<AudioSource>().loop = true;
			MusicManager musicManager = Add<MusicManager>(music);
			musicManager.menuMusic = UnityEngine.Resources.Load<AudioClip>("Audio/Music/menu");
			musicManager.battleMusic = UnityEngine.Resources.Load<AudioClip>("Audio/Music/battle");
			musicManager.challengeMusic = UnityEngine.Resources.Load<AudioClip>("Audio/Music/challenge");
			Child<SFXManager>(statics.transform, "SFXManager");
			Child<UnityAnalyticsManager>(statics.transform, "UnityAnalyticsManager");
			return statics.transform;
		}

		static void BuildStartMenus(Transform root)
		{
			Menu(root, UIMenuType.LogoScreen).gameObject.AddComponent<UILogoScreen>();

			var splash = Add<UISplashScreen>(Menu(root, UIMenuType.SplashScreen).gameObject);
			// Fill has already made buttonsPanelGO as a child named after the field, and the guest
			// button and its localised label go inside it.
			Label(Child<UIPlayAsGuestButton>(splash.buttonsPanelGO.transform, "PlayAsGuestButton").transform, "Text", "UI_action_playasguest");
			Add<Text>(Child<UILoginButton>(splash.buttonsPanelGO.transform, "LoginButton").textUI.gameObject);

			var login = Add<UILoginScreen>(Menu(root, UIMenuType.LoginScreen).gameObject);
			// Fill named the button after its field, so it is renamed to make its path read
			// LoginButton.
			login.insertButton.name = "LoginButton";
			Child<UIShowMenuButton>(login.transform, "BackButton").menuType = UIMenuType.SplashScreen;
		}

		static void BuildModals(Transform root)
		{
			Label(Menu(root, UIMenuType.Loading, true).transform, "Text", "UI_loading");
			var feedback = Add<UIStatusFeedback>(Menu(root, UIMenuType.StatusFeedback, true).gameObject);
			// Fill placed both texts directly under the feedback object. Moving each under its
			// panel makes it show and hide with that panel.
			feedback.correctText.transform.SetParent(feedback.correctPanelGO.transform);
			feedback.errorText.transform.SetParent(feedback.errorPanelGO.transform);
			Add<UIUserConfirmation>(Menu(root, UIMenuType.UserConfirmation, true).gameObject);
		}
	}
}

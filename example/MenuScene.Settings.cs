// The host's part: the Settings menu (music and sound toggles, logged-in-as, version, log in or
// out, links), its button on the main menu, the ComingSoon popup, the online-status panel, the
// config hiders and the reskin switchers where the game holds them, and the back-key handler.
using System.Linq;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;
using static RenraVio.Example.SceneKit;

namespace RenraVio.Example
{
	public static partial class MenuScene
	{
		static partial void BuildSettingsMenus(Transform root)
		{
			Transform settings = Menu(root, UIMenuType.Settings).transform;
			Child<UIToggleMusicButton>(settings, "MusicToggle").isOn = true;
			Child<UIToggleSFXButton>(settings, "SFXToggle").isOn = true;
			Child<UILoggedInAs>(settings, "LoggedInAs");
			Child<Text>(settings, "Version").gameObject.AddComponent<UIVersion>();
			Child<UILoginButton>(settings, "LoginButton");
			Child<UIOpenUrlButton>(settings, "PrivacyButton").url = "https://www.toybrand.example/{0}/privacy";
			Child<UIOpenUrlConfirmationButton>(settings, "WebsiteButton").url = "https://www.toybrand.example/{0}/";
			Back(settings);

			Transform main = MenuOf(root, UIMenuType.MainMenu);
			Child<UIOnlineStatus>(main, "OnlineStatus");

			Transform comingSoon = Menu(root, UIMenuType.ComingSoon, true).transform;
			Label(comingSoon, "Text", "UI_comingsoon");
			Child<UICloseModalButton>(comingSoon, "CloseButton").androidBackTriggered = true;

			// Battles disabled: the arena buttons lead to ComingSoon, and the battle record, the stats
			// and (with shards disabled) the shard counts hide.
			main.GetComponentInChildren<UIChallengeLevel>(true).gameObject.AddComponent<UIHideBattle>();
			main.GetComponentInChildren<UIScore>(true).gameObject.AddComponent<UIHideStats>();
			main.GetComponentInChildren<UICurrencyData>(true).gameObject.AddComponent<UIHideElestar>();
			foreach (UIUnlockWithShardsButton button in root.GetComponentsInChildren<UIUnlockWithShardsButton>(true))
				button.gameObject.AddComponent<UIHideElestar>();

			// The collection's look once CollectionGUIReskin is unlocked.
			Transform collection = MenuOf(root, UIMenuType.Collection);
			Add<ReskinImageSwitcher>(Child<Image>(collection, "Background").gameObject).reskinSprite = Sprite("background");
			Add<ReskinColorSwitcher>(Child<Image>(collection, "Frame").gameObject).reskinColor = new Color(0.9f, 0.6f, 0.1f, 1f);
			Transform ornaments = Node("Ornaments", collection).transform;
			Node("Left", ornaments);
			Node("Right", ornaments);
			ornaments.gameObject.AddComponent<ReskinChildrenActivator>();
			UIButton back = collection.GetComponentsInChildren<UIButton>(true).First(b => b.name == "BackButton");
			back.gameObject.AddComponent<ReskinButtonSwitcher>().reskinSprite = Sprite("button_pressed");
			foreach (UICollectionTabButton tab in collection.GetComponentsInChildren<UICollectionTabButton>(true))
			{
				Button button = tab.GetComponent<Button>();
				if (button.image == null) button.image = tab.GetComponent<Image>();
				var switcher = tab.gameObject.AddComponent<ReskinTabSwitcher>();
				switcher.activeSprite = Sprite("tab_active");
				switcher.inactiveSprite = Sprite("tab_inactive");
			}

			Child<UIAndroidActions>(root, "AndroidActions");
		}

		static UIShowMenuButton Back(Transform menu)
		{
			var back = BackButton(menu, UIMenuType.MainMenu);
			back.sound = UISound.BackExit;
			return back;
		}


		static Sprite Sprite(string name)
		{
			return UnityEngine.Resources.Load<Sprite>("Textures/Reskin/" + name);
		}
	}
}

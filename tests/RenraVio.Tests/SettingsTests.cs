/*
 * Covers settings and app-wide behaviour. OpenSettings waits until the settings menu is up with no
 * modal over it. Hiders collects the three hider component types under a menu, inactive ones
 * included. Music is the music manager's AudioSource, whose clip and playing state the tests read.
 * Other tests drive device language, links, the store redirect for a rejected version, reskinning,
 * config switches, the back key and the analytics sent at start.
 */
using System.Globalization;
using System.Linq;
using RenraVio.Example;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

namespace RenraVio.Tests
{
	/// <summary>Settings, sound, language, links, reskin, config hiders, back key and analytics.</summary>
	public class SettingsTests
	{
		static void OpenSettings()
		{
			TestGame.Click("MainMenu/SettingsButton");
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.Settings) && !UIManager.I.IsAnyModalOpen(), 30, "the settings");
		}

		static string TextAt(string path)
		{
			return Host.Find(path).GetComponent<Text>().text;
		}

		static Component[][] Hiders(Transform menu)
		{
			return new Component[][] { menu.GetComponentsInChildren<UIHideBattle>(true), menu.GetComponentsInChildren<UIHideStats>(true), menu.GetComponentsInChildren<UIHideElestar>(true) };
		}

		static AudioSource Music { get { return MusicManager.I.GetComponent<AudioSource>(); } }

		[Fact]
		public void SettingsShowSessionVersionAndToggleSound()
		{
			TestGame.StartServer();
			TestGame.EnterAsGuest();
			OpenSettings();
			Assert.Equal("Playing as guest", TextAt("Settings/LoggedInAs/textUI"));
			Assert.Equal("V1.0.0", TextAt("Settings/Version"));
			Assert.Equal("Log in", TextAt("Settings/LoginButton/textUI"));

			Assert.True(Music.isPlaying);
			TestGame.Click("Settings/MusicToggle");
			Assert.False(Music.isPlaying);
			TestGame.Click("Settings/MusicToggle");
			Assert.True(Music.isPlaying);

			TestGame.Click("Settings/SFXToggle");
			// With effects switched off, PlaySFX returns null instead of an audio source.
			Assert.Null(SFXManager.I.PlaySFX("UI_Confirm"));
			TestGame.Click("Settings/SFXToggle");
			Assert.NotNull(SFXManager.I.PlaySFX("UI_Confirm"));

			TestGame.Click("Settings/LoginButton");
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.LoginScreen), 10, "the login screen");
		}

		[Fact]
		public void SettingsShowOfflineWithoutServer()
		{
			// With no server the session line reads Offline instead of guest.
			TestGame.StopServer();
			TestGame.EnterAsGuest();
			OpenSettings();
			Assert.Equal("Offline", TextAt("Settings/LoggedInAs/textUI"));
		}

		[Fact]
		public void DeviceLanguageHebrewIsRightToLeftWithEnglishFallback()
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			try
			{
				// The device UI culture picks the language; texts missing from Hebrew fall back to
				// English, as UI_link_title shows.
				CultureInfo.CurrentUICulture = new CultureInfo("he-IL");
				TestGame.StartServer();
				TestGame.Start();
				TestGame.RunUntil(() => Host.Find("SplashScreen/buttonsPanelGO/LoginButton") != null, 60, "the splash buttons");
				Assert.Equal("תורבחתה", TextAt("SplashScreen/buttonsPanelGO/LoginButton/textUI"));
				Assert.Equal("Leave the game", Localization.GetText("UI_link_title"));

				// Wrapped lines keep their order, each read right to left (the break's space at its left end).
				Text label = Host.Find("SplashScreen/buttonsPanelGO/LoginButton/textUI").GetComponent<Text>();
				Localization.PlaceTextOnUI(label, "משחק כאורח בלבד");
				Assert.Equal(" חרואכ קחשמ\nדבלב", label.text);

				// The welcome after a login is fixed once, as the other texts.
				TestGame.Click("SplashScreen/buttonsPanelGO/LoginButton");
				TestGame.LogIn("alice", "secret1");
				TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.StatusFeedback), 30, "the welcome");
				Assert.Equal(" ,אבה ךורב\nalice!", TextAt("StatusFeedback/correctPanelGO/correctText"));

				CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
				// With the device set to French, the default language from the config is loaded.
				Host.appConfig.defaultLanguage = "he";
				Localization.LoadCurrentLanguage();
				Assert.Equal("he", SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);

				CultureInfo.CurrentUICulture = new CultureInfo("he-IL");
				Host.appConfig.defaultLanguage = "en";
				// forceDefaultLanguage makes the config default win over a Hebrew device.
				Host.appConfig.forceDefaultLanguage = true;
				Localization.LoadCurrentLanguage();
				Assert.Equal("Log in", Localization.GetText("UI_action_login"));
			}
			finally
			{
				CultureInfo.CurrentUICulture = culture;
			}
		}

		[Fact]
		public void LinksOpenWithLanguageCodeAfterConfirmation()
		{
			TestGame.StartServer();
			TestGame.EnterAsGuest();
			OpenSettings();
			TestGame.Click("Settings/PrivacyButton");
			// The privacy link opens at once, with the language code in its path; the website link
			// asks for confirmation first.
			Assert.Equal(new[] { "https://www.toybrand.example/en/privacy" }, Application.openedUrls);

			TestGame.Click("Settings/WebsiteButton");
			Assert.True(UIManager.I.IsModalOpen(UIMenuType.UserConfirmation));
			TestGame.Click("UserConfirmation/buttonReject");
			// Rejecting opens nothing, and only accepting adds the website URL.
			Assert.Single(Application.openedUrls);
			TestGame.Click("Settings/WebsiteButton");
			TestGame.Click("UserConfirmation/buttonAccept");
			Assert.Equal("https://www.toybrand.example/en/", Application.openedUrls.Last());
		}

		[Fact]
		public void RejectedVersionOpensStoreAndQuits()
		{
			// The server demands a version above the app's, so the start shows the update dialog.
			TestGame.StartServer("--min-version", "9.0.0");
			try
			{
				TestGame.Start();
				TestGame.RunUntil(() => UIManager.I.IsModalOpen(UIMenuType.UserConfirmation), 60, "the version dialog");
				Assert.Equal("Update required", TextAt("UserConfirmation/titleText"));
				TestGame.Click("UserConfirmation/buttonAccept");
				Assert.Equal("https://play.google.com/store/apps/details?id=com.example.battleapp", Assert.Single(Application.openedUrls));
				Assert.True(Application.quitRequested);
				// Accepting opens the store page and requests a quit, and the splash buttons never
				// appear.
				Assert.Null(Host.Find("SplashScreen/buttonsPanelGO/PlayAsGuestButton"));
			}
			finally
			{
				// Restarts the server without a minimum version for the tests that run after this
				// one.
				TestGame.StartServer();
			}
		}

		[Fact]
		public void MusicAndEffectsFollowTheContext()
		{
			TestGame.StartServer();
			TestGame.EnterAsGuest();
			Assert.Equal("menu", Music.clip.name);
			Assert.True(Music.isPlaying);
			MusicManager.I.PlayBattleMusic();
			Assert.Equal("battle", Music.clip.name);
			MusicManager.I.PlayChallengeMusic();
			Assert.Equal("challenge", Music.clip.name);
			Assert.True(Music.isPlaying);
			MusicManager.I.SetTemporarlyMuted(true);
			Assert.False(Music.isPlaying);

			// A click plays the interface sound of its button.
			AudioSource[] channels = SFXManager.I.GetComponents<AudioSource>();
			TestGame.Click("MainMenu/SettingsButton");
			// After the click, one of the effect manager's audio sources holds the generic
			// interface sound.
			Assert.Contains(channels, s => s.clip != null && s.clip.name == "UI_Generic");
		}

		[Fact]
		public void EffectsReuseTheirChannelAndStayQuietWhenMuted()
		{
			TestGame.Start();
			PlayerLoop.Run(0.1f);
			// An unknown effect name plays nothing and returns null.
			Assert.Null(SFXManager.I.PlaySFX("No_such_sound"));

			AudioSource first = SFXManager.I.PlaySFX("Battle_Attack", 0.5f, false);
			// The same effect with false as the last argument plays on the same source again,
			// while true takes a different one.
			Assert.Same(first, SFXManager.I.PlaySFX("Battle_Attack", 0.5f, false));
			Assert.NotSame(first, SFXManager.I.PlaySFX("Battle_Attack", 0.5f, true));

			SFXManager.I.SetTemporarlyMuted(true);
			// Temporary muting makes PlaySFX return null.
			Assert.Null(SFXManager.I.PlaySFX("Battle_Attack"));
		}

		[Fact]
		public void ReskinFollowsUnlockAndForceFlags()
		{
			TestGame.StartServer();
			TestGame.EnterAsGuest();
			TestGame.Click("MainMenu/CollectionButton");
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.Collection) && !UIManager.I.IsAnyModalOpen(), 30, "the collection");
			Image background = Host.Find("Collection/Background").GetComponent<Image>();
			GameObject ornaments = Host.Find("Collection/Ornaments");
			Assert.Null(background.sprite);
			// Before the reskin key is unlocked, the background has no sprite and no ornament is
			// active.
			Assert.Equal(0, ornaments.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));

			DataManager.I.unlockManager.UnlockKey("c_RS");
			background.gameObject.SetActive(false);
			// Turning the object off and on enables it again, and the sprite is expected to follow
			// the unlock at that point.
			background.gameObject.SetActive(true);
			Assert.Equal("background", background.sprite.name);

			Host.appConfig.forceReskinLocked = true;
			background.gameObject.SetActive(false);
			background.gameObject.SetActive(true);
			// forceReskinLocked wins over the unlocked key.
			Assert.Null(background.sprite);

			Host.appConfig.forceReskinLocked = false;
			Host.appConfig.forceReskinUnlocked = true;
			// With the keys reset, forceReskinUnlocked alone reskins the collection when it is
			// opened again.
			DataManager.I.unlockManager.ResetKeys();
			TestGame.Click("Collection/BackButton");
			TestGame.Click("MainMenu/CollectionButton");
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.Collection) && !UIManager.I.IsAnyModalOpen(), 30, "the collection");
			Assert.Equal("background", background.sprite.name);
			Assert.Equal(new Color(0.9f, 0.6f, 0.1f, 1f), Host.Find("Collection/Frame").GetComponent<Image>().color);
			Assert.True(ornaments.transform.Cast<Transform>().All(t => t.gameObject.activeSelf));
			Assert.Equal("button_pressed", Host.Find("Collection/BackButton").GetComponent<Button>().spriteState.pressedSprite.name);
			foreach (ReskinTabSwitcher tab in Host.Find("Collection").GetComponentsInChildren<ReskinTabSwitcher>())
				Assert.Equal("tab_inactive", tab.GetComponent<Button>().image.sprite.name);
		}

		[Fact]
		public void ConfigHidesBattleStatsShardsAndShowsOnlineStatus()
		{
			TestGame.StartServer();
			TestGame.Start();
			// The switches are set after the start but before entering as guest, so the main menu
			// is built with them.
			Host.appConfig.disableBattle = true;
			Host.appConfig.disableElestarShards = true;
			Host.appConfig.showOnlineStatus = true;
			TestGame.RunUntil(() => Host.Find("SplashScreen/buttonsPanelGO/PlayAsGuestButton") != null, 60, "the splash buttons");
			TestGame.Click("SplashScreen/buttonsPanelGO/PlayAsGuestButton");
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.MainMenu) && !UIManager.I.IsAnyModalOpen(), 60, "the main menu");

			Assert.Contains("User Type: Light", TextAt("MainMenu/OnlineStatus/textUI"));
			Transform main = Host.Find("MainMenu").transform;
			foreach (Component[] hidden in Hiders(main))
			{
				Assert.NotEmpty(hidden);
				// Each hider type is present in the main menu, and every instance of it is
				// inactive.
				Assert.All(hidden, h => Assert.False(h.gameObject.activeSelf));
			}

			TestGame.Click(Host.PathOf(main.GetComponentInChildren<UIEnterArenaButton>().gameObject));
			// With battle disabled, the arena button opens the coming soon modal and the main menu
			// stays.
			Assert.True(UIManager.I.IsModalOpen(UIMenuType.ComingSoon));
			Assert.True(TestGame.IsMenu(UIMenuType.MainMenu));
		}

		[Fact]
		public void BackKeyFiresUncoveredBackButtonsAndQuitsFromMainMenu()
		{
			TestGame.StartServer();
			TestGame.EnterAsGuest();
			// Without the switches every hider stays active and no online status is shown.
			Assert.All(Hiders(Host.Find("MainMenu").transform).SelectMany(h => h), h => Assert.True(h.gameObject.activeSelf));
			Assert.Null(Host.Find("MainMenu/OnlineStatus"));
			OpenSettings();

			TestGame.Click("Settings/WebsiteButton");
			Input.SimulateKeyDown(KeyCode.Escape);
			PlayerLoop.Run(1f);
			// Escape with the confirmation modal over the settings leaves the settings open,
			// because the modal covers their back button.
			Assert.True(TestGame.IsMenu(UIMenuType.Settings));
			TestGame.Click("UserConfirmation/buttonReject");

			Input.SimulateKeyDown(KeyCode.Escape);
			PlayerLoop.Run(1f);
			Assert.True(TestGame.IsMenu(UIMenuType.MainMenu));
			// From the settings, Escape goes back to the main menu; from the main menu it requests
			// a quit.
			Assert.False(Application.quitRequested);
			Input.SimulateKeyDown(KeyCode.Escape);
			PlayerLoop.Run(0.1f);
			Assert.True(Application.quitRequested);
		}

		[Fact]
		public void AnalyticsEventsAreSentAtStart()
		{
			// Recorded events are cleared first, so only this start's events are compared.
			AnalyticsEvent.recorded.Clear();
			TestGame.Start();
			PlayerLoop.Run(0.1f);
			Assert.Equal(new[] { "game_start", "testCustom" }, AnalyticsEvent.recorded.Select(e => e.Key));
			Assert.Equal("android", AnalyticsEvent.recorded[1].Value["device"]);
		}
	}
}

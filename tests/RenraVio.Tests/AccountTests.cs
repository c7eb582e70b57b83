/*
 * Drives the game's start and account flows end to end through the test host. Each test starts or
 * stops the test server and starts the game, then waits with RunUntil for a menu or a node path to
 * appear, and clicks nodes by their path. It then checks the profile's login state and the texts
 * on screen. The helpers share fixed paths for the two splash buttons, and they close each
 * feedback modal only after checking its text, so the flow can go on.
 */
using System.Linq;
using RenraVio.Example;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static RenraVio.Tests.TestGame;

namespace RenraVio.Tests
{
	/// <summary>Start, guests, accounts and the new-content reveal, through the screens.</summary>
	public class AccountTests
	{
		const string GuestButton = "SplashScreen/buttonsPanelGO/PlayAsGuestButton";
		const string LoginButton = "SplashScreen/buttonsPanelGO/LoginButton";

		/// <summary>
		/// Read from DataManager.I on every use, so it follows the instance of the latest start.
		/// </summary>
		static ProfileManager Profile { get { return DataManager.I.profileManager; } }

		static void WaitForButtons()
		{
			// The splash counts as ready once the guest button's node exists; the login button is
			// assumed to be there with it.
			RunUntil(() => Host.Find(GuestButton) != null, 60, "the splash buttons");
		}

		/// <summary>Waits for the feedback modal, checks its text and closes it.</summary>
		static void CloseFeedback(string expected)
		{
			RunUntil(() => IsMenu(UIMenuType.StatusFeedback), 30, "feedback " + expected);
			// A substring check, so callers may pass just part of the message, such as a bare code
			// in brackets.
			Assert.Contains(expected, UISession.I.feedbackText);
			Click("StatusFeedback");
		}

		[Fact]
		public void StartShowsLogoSplashLoadingThenButtons()
		{
			StartServer();
			Start();
			// Checked at once after Start, with no frames waited for.
			Assert.True(IsMenu(UIMenuType.LogoScreen));
			RunUntil(() => IsMenu(UIMenuType.SplashScreen), 10, "the splash");
			RunUntil(() => Host.Find("SplashScreen/loadingPanelGO") != null, 10, "the loading bar");
			WaitForButtons();
			Assert.True(GameManager.I.Loaded);
			// Once the buttons show, the loading panel is gone and the bar's fill is complete at
			// 1.
			Assert.Null(Host.Find("SplashScreen/loadingPanelGO"));
			Assert.Equal(1f, Object.FindObjectOfType<UISplashScreen>().slider.fillAmount);
			Assert.Equal("Log in", Host.Find(LoginButton + "/textUI").GetComponent<Text>().text);
			Assert.False(UIManager.I.IsAnyModalOpen());
		}

		[Fact]
		public void ServerDownShowsTheInternetErrorAndPlaysAnOfflineGuest()
		{
			// With the server stopped, the feedback modal comes before the buttons, so it is
			// closed first.
			StopServer();
			Start();
			CloseFeedback("No internet connection. (O02)");
			WaitForButtons();
			Click(GuestButton);
			RunUntilMainMenu();
			Assert.True(Profile.IsGuest);
			Assert.False(Profile.IsLogged);
			// An offline guest has no key and is not logged, yet it still starts with the three
			// listed unlocks.
			Assert.True(Profile.AuthKeyIsNull);
			Assert.Equal(new[] { "c_KA", "c_KO", "c_ZE" }, Profile.GameState.unlocks);
		}

		[Fact]
		public void GuestSeesDailyMessageAndPersonalWarning()
		{
			// The message and the warning are passed to the test server as command-line flags.
			StartServer("--daily-message", "Double shards today", "--personal-warning", "Play fair");
			Start();
			WaitForButtons();
			Click(GuestButton);
			// The daily message comes first, in the correct panel; the personal warning follows,
			// in the error panel.
			RunUntil(() => Host.Find("StatusFeedback/correctPanelGO/correctText") != null, 30, "the daily message");
			CloseFeedback("Double shards today");
			RunUntil(() => Host.Find("StatusFeedback/errorPanelGO/errorText") != null, 30, "the personal warning");
			CloseFeedback("Play fair");
			RunUntilMainMenu();
			// Unlike the offline guest, an online guest is logged and holds a key.
			Assert.True(Profile.IsLogged && Profile.IsGuest);
			Assert.False(Profile.AuthKeyIsNull);
		}

		[Fact]
		public void LogInRegistersThenWrongPasswordAndShortNameFailAndLogOutReturnsToSplash()
		{
			StartServer();
			Start();
			WaitForButtons();
			Click(LoginButton);
			// A two-letter name is refused with the same text as a wrong password but its own
			// code; the next call then registers alice.
			LogIn("ab", "secret1");
			CloseFeedback("Wrong username or password. (O03)");
			LogIn("alice", "secret1");
			CloseFeedback("Welcome, alice!");
			RunUntilMainMenu();
			Assert.True(Profile.IsLoggedAsRealUser);

			// Shown directly, with no click on the main menu.
			UIManager.I.ShowMenu(UIMenuType.Settings);	// as the main menu's settings button does
			RunUntil(() => IsMenu(UIMenuType.Settings) && !UIManager.I.IsAnyModalOpen(), 10, "the settings");
			// The settings' login button has no fixed path, so its path is looked up from its
			// component.
			Click(Host.PathOf(UIManager.I.Menus.First(m => m.Type == UIMenuType.Settings).GetComponentInChildren<UILoginButton>().gameObject));
			// Accepting the confirmation logs out, clears the key and returns to the splash.
			Click("UserConfirmation/buttonAccept");
			WaitForButtons();
			Assert.True(Profile.AuthKeyIsNull);
			Assert.False(Profile.IsLogged);

			Click(LoginButton);
			LogIn("alice", "wrong-password");
			// A failed login leaves the login screen open and no key stored.
			CloseFeedback("Wrong username or password. (A01)");
			Assert.True(IsMenu(UIMenuType.LoginScreen));
			Assert.True(Profile.AuthKeyIsNull);
		}

		[Fact]
		public void NextStartOffersLastUserLogsInByKeyAndKicksWhenTheServerDroppedTheKey()
		{
			StartServer();
			// The folder is kept so the third start reuses the data saved by this session.
			string folder = Start();
			WaitForButtons();
			Click(LoginButton);
			LogIn("alice", "secret1");
			CloseFeedback("Welcome, alice!");
			RunUntilMainMenu();

			// Another install on this device: the server names its last user, offered for login.
			Start();
			WaitForButtons();
			// On this second install, the guest click raises a confirmation; accepting it leads to
			// the login screen rather than a guest session.
			Click(GuestButton);
			Click("UserConfirmation/buttonAccept");
			RunUntil(() => IsMenu(UIMenuType.LoginScreen), 10, "the login screen");
			Assert.Equal("alice", Host.Find("LoginScreen/userInputFieldUI").GetComponent<InputField>().text);

			// The stored key logs in; then the server restarts and forgets it.
			Start(folder);
			// No click is needed: the stored key logs in by itself.
			RunUntil(() => IsMenu(UIMenuType.StatusFeedback), 30, "the welcome");
			Assert.Equal("Welcome, alice!", UISession.I.feedbackText);
			Assert.True(Profile.IsLogged);
			// The server is restarted while the welcome is still open, so the request that follows
			// finds the key unknown.
			StartServer();
			Click("StatusFeedback");
			CloseFeedback("(A20)");
			// After the kick, the game starts over from the logo with the key cleared.
			RunUntil(() => IsMenu(UIMenuType.LogoScreen), 10, "the logo");
			WaitForButtons();
			Assert.True(Profile.AuthKeyIsNull);
			Assert.False(Profile.IsLogged);
		}

		[Fact]
		public void NewContentIsRevealedBeforeTheMainMenu()
		{
			StartServer("--new-content", "c_GR,c_VO");
			Start();
			WaitForButtons();
			Click(GuestButton);
			// The reveal shows Gredd first, then Voidus once it is clicked.
			RunUntil(() => Host.Find("UnlockScreen/animationElementPanelGO/unlockAnimationElement") != null, 10, "the reveal");
			Assert.Equal("Gredd", Host.Find("unlockAnimationElement/textName").GetComponent<Text>().text);
			Assert.Equal("Units", Host.Find("unlockAnimationElement/textType").GetComponent<Text>().text);
			Click("UnlockScreen/animationElementPanelGO/unlockAnimationElement");
			// The null check covers frames in which the element is replaced between the two
			// reveals.
			RunUntil(() => Host.Find("unlockAnimationElement/textName")?.GetComponent<Text>().text == "Voidus", 5, "the second reveal");
			RunUntilMainMenu();
			Assert.Contains("c_VO", Profile.GameState.unlocks);
		}

		[Fact]
		public void ForcedOfflineStartShowsTheInternetError()
		{
			Start();
			// Set after Start, and it yields a different code from the stopped-server case.
			Host.appConfig.forceOffline = true;
			CloseFeedback("No internet connection. (O01)");
		}
	}
}

/*
 * Checks the main menu and the collection through the screens. The main menu must show the
 * profile, and opening the collection must pull state changed on the server. The collection must
 * list items by type, show an item's tabs and skills, step between items by buttons or swipes, and
 * show locked items as locked. The helpers read the text under a node path, list the cards by name
 * and click one by name. Item is the shared path prefix of the item screen.
 */
using System.Linq;
using System.Net.Http;
using RenraVio.Example;
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RenraVio.Tests
{
	/// <summary>Jobs 6 and 7: the main menu and its status refresh, the collection.</summary>
	public class CollectionTests
	{
		/// <summary>
		/// Ends in a slash so child paths can be added; Swipe and other callers trim it to name the
		/// item screen itself.
		/// </summary>
		const string Item = "CollectionItem/ItemData/";

		static string TextAt(string path)
		{
			GameObject go = Host.Find(path);
			Assert.True(go != null, "Nothing shown at " + path);
			// Reads the first Text found under the node, after asserting that the node exists.
			return go.GetComponentInChildren<Text>().text;
		}

		static string[] ShownCards()
		{
			return Host.Find("Collection/List").GetComponentsInChildren<UICard>().Select(c => c.nameText.text).ToArray();
		}

		static void ClickCard(string name)
		{
			UICard card = Host.Find("Collection/List").GetComponentsInChildren<UICard>().First(c => c.nameText.text == name);
			TestGame.Click(Host.PathOf(card.gameObject));
		}

		static void OpenCollection()
		{
			TestGame.EnterAsGuest();
			TestGame.Click("MainMenu/CollectionButton");
			// The wait also requires that no modal is open, so later clicks do not land while one
			// is.
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.Collection) && !UIManager.I.IsAnyModalOpen(), 10, "the collection");
		}

		static void Swipe(string direction)
		{
			// The drag command is expected to answer with empty text.
			Assert.Equal("", Host.Execute("drag " + Item.TrimEnd('/') + " " + direction));
		}

		[Fact]
		public void MainMenuShowsTheProfileAndOpeningTheCollectionRefreshesItFromTheServer()
		{
			TestGame.StartServer();
			TestGame.EnterAsGuest();
			// The JSON round trip copies the profile, so later changes to the live state leave the
			// expected values alone.
			GameState.ProfileState profile = JsonUtility.FromJson<GameState>(JsonUtility.ToJson(DataManager.I.GetGameState())).profile;
			Assert.Equal(profile.score.ToString(), TextAt("MainMenu/Score"));
			Assert.Equal(profile.shards.ToString(), TextAt("MainMenu/Shards"));
			Assert.Equal(profile.challengelevel.ToString(), TextAt("MainMenu/ChallengeLevel"));
			Assert.Equal(new[] { "Karak", "Koga", "Zefyr" }, Host.Find("MainMenu/Team").GetComponentsInChildren<UIUnitPortrait>().Select(u => u.Key));

			// The account changes on the server behind the game's back, as from another device.
			var state = JsonUtility.FromJson<GameState>(JsonUtility.ToJson(DataManager.I.GetGameState()));
			state.profile.challengelevel = 3;
			state.profile.shards = 55;
			// The changed state is posted with the guest's own key, so it updates the same
			// account.
			string body = JsonUtility.ToJson(new ProfileManager.GameUpdateInputData { k = DataManager.I.profileManager.AuthKey, gamestatus = state });
			using (var http = new HttpClient())
				Assert.True(http.PostAsync(TestGame.ServerUrl + "gameupdate", new StringContent(body)).Result.IsSuccessStatusCode);

			TestGame.Click("MainMenu/CollectionButton");
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.Collection) && !UIManager.I.IsAnyModalOpen(), 10, "the collection");
			TestGame.Click("Collection/BackButton");
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.MainMenu), 10, "the main menu");
			// Back on the main menu, the level and shards come from the server. The score no
			// longer matches the early copy, but does match the live state.
			Assert.Equal("3", TextAt("MainMenu/ChallengeLevel"));
			Assert.Equal("55", TextAt("MainMenu/Shards"));
			Assert.NotEqual(profile.score.ToString(), TextAt("MainMenu/Score"));
			Assert.Equal(DataManager.I.GetGameState().profile.score.ToString(), TextAt("MainMenu/Score"));
		}

		[Fact]
		public void CollectionBrowsesByTypeShowsItemsTheirTabsAndSkillsAndSteps()
		{
			TestGame.StartServer();
			OpenCollection();
			Assert.Equal(new[] { "Karak", "Koga", "Zefyr", "Gredd", "Voidus", "Kratus", "Ossa" }, ShownCards());
			var arenas = Host.Find("Collection/Tabs").GetComponentsInChildren<UICollectionTabButton>().First(t => t.LabelValue == "Arena");
			TestGame.Click(Host.PathOf(arenas.gameObject));
			// The Arena tab replaces the unit cards with the four arenas.
			Assert.Equal(new[] { "Fire Arena", "Ice Arena", "Wind Arena", "Rock Arena" }, ShownCards());
			ClickCard("Fire Arena");
			Assert.Equal("Fire Arena", TextAt(Item + "Header/Name"));
			TestGame.Click("CollectionItem/BackButton");
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.Collection) && !UIManager.I.IsAnyModalOpen(), 10, "the collection");

			// Every opening starts again on the units.
			ClickCard("Karak");
			Assert.True(TestGame.IsMenu(UIMenuType.CollectionItem));
			Assert.Equal("Karak", TextAt(Item + "Header/Name"));
			Assert.Equal("Fire", TextAt(Item + "Header/Element"));
			Assert.Equal("Normal", TextAt(Item + "UnitSection/agility"));
			// Each tab's panel is absent until its tab button is clicked.
			Assert.Null(Host.Find(Item + "unlockedPanelGO/infoTabGO"));
			TestGame.Click(Item + "unlockedPanelGO/Tabs/InfoTab");
			Assert.Null(Host.Find(Item + "unlockedPanelGO/combatTabGO"));
			TestGame.Click(Item + "unlockedPanelGO/Tabs/CombatTab");

			string skills = Item + "unlockedPanelGO/combatTabGO/SkillPanel/";
			Assert.Equal("Ember Fist", TextAt(skills + "Skill1Button/skillText"));
			TestGame.Click(skills + "Skill1Button");
			Assert.Equal("Hits the enemy in front with a burning punch.", TextAt(skills + "SkillPanelOpen/descriptionText"));
			// The second skill button is hidden while a skill panel is open and comes back once
			// the details are closed.
			Assert.Null(Host.Find(skills + "Skill2Button"));
			TestGame.Click(skills + "SkillPanelOpen/DetailsButton");
			Assert.Equal("Karak skill 0", TextAt("SkillDetails/Details"));
			TestGame.Click("SkillDetails/CloseButton");
			Assert.NotNull(Host.Find(skills + "Skill2Button"));

			TestGame.Click(Item + "NextButton");
			Assert.Equal("Koga", TextAt(Item + "Header/Name"));
			// A left swipe steps forward like Next, and a right swipe steps back.
			Swipe("left");
			Assert.Equal("Zefyr", TextAt(Item + "Header/Name"));
			Swipe("right");
			Assert.Equal("Koga", TextAt(Item + "Header/Name"));

			// An info tab button on the item's screen shows its tab.
			var infoButton = new GameObject("InfoTabButton");
			// Added under the item screen's node, so it is found by the screen and its path is
			// under Item.
			infoButton.transform.SetParent(Host.Find(Item.TrimEnd('/')).transform);
			infoButton.AddComponent<Button>();
			infoButton.AddComponent<UIInfoTabButton>().infoTabType = InfoTabType.Info;
			TestGame.Click(Item + "InfoTabButton");
			Assert.NotNull(Host.Find(Item + "unlockedPanelGO/infoTabGO"));
		}

		[Fact]
		public void StepsGoRoundBothEndsALockedUnitShowsLockedAndOnlyLongFreeSwipesStep()
		{
			TestGame.StartServer();
			OpenCollection();
			UICard lockedCard = Host.Find("Collection/List").GetComponentsInChildren<UICard>().First(c => c.nameText.text == "Ossa");
			Assert.False(lockedCard.levelText.gameObject.activeSelf);
			Assert.Equal(lockedCard.lockedPortraitColor, lockedCard.portraitImage.color);

			ClickCard("Karak");
			// Previous from the first card wraps round to Ossa, the last; Next from there wraps
			// back to Karak.
			TestGame.Click(Item + "PreviousButton");
			Assert.Equal("Ossa", TextAt(Item + "Header/Name"));
			Assert.Equal("...", TextAt(Item + "Header/Description"));
			Assert.Equal("10", TextAt(Item + "lockedPanelGO/lockedUnitPanel/shardsCostForUnlockText"));
			Assert.Null(Host.Find(Item + "unlockedPanelGO"));
			// A locked unit's header portrait is black, and it has no unlocked panel.
			Assert.Equal(Color.black, Host.Find(Item + "Header/portrait").GetComponentInChildren<Image>().color);
			TestGame.Click(Item + "NextButton");
			Assert.Equal("Karak", TextAt(Item + "Header/Name"));
			Assert.NotNull(Host.Find(Item + "unlockedPanelGO"));

			// A drag within the threshold is a tap, and a press held on a button switches swipes off.
			UnityEngine.EventSystems.EventSystem.Drag(Host.Find(Item.TrimEnd('/')), new Vector2(500, 500), new Vector2(495, 500));
			// Run for Host.Slice so the drag is handled before the name is read.
			PlayerLoop.Run(Host.Slice);
			Assert.Equal("Karak", TextAt(Item + "Header/Name"));
			// The flag is static, so it is reset at once to leave later swipes unaffected.
			SwipeDetector.detectorDisabled = true;
			Swipe("left");
			SwipeDetector.detectorDisabled = false;
			Assert.Equal("Karak", TextAt(Item + "Header/Name"));

			// The item left in the middle of a step steps again when opened next.
			UnityEngine.EventSystems.EventSystem.Click(Host.Find(Item + "NextButton"));
			// Going back right after the click, with no frames run, leaves the step unfinished.
			TestGame.Click("CollectionItem/BackButton");
			TestGame.RunUntil(() => TestGame.IsMenu(UIMenuType.Collection) && !UIManager.I.IsAnyModalOpen(), 10, "the collection");
			ClickCard("Karak");
			TestGame.Click(Item + "NextButton");
			Assert.Equal("Koga", TextAt(Item + "Header/Name"));
		}
	}
}

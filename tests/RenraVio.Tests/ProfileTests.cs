/*
 * Saves a regenerated initial state with a login key, a name and shards to persistentData.txt,
 * then starts again on the same folder and loads the state back. The saved file must not hold the
 * name or the tutorial flag as plain text, yet both come back on load. A file cut to half its
 * length loads as no game state and no key.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace RenraVio.Tests
{
	public class ProfileTests
	{
		[Fact]
		public void ProfileIsSavedAndLoadedAcrossStarts()
		{
			string folder = TestGame.Start();
			ProfileManager profile = DataManager.I.profileManager;
			profile.RegenerateInitialGameState();
			profile.AuthKey = "key-1";
			profile.Username = "alice";
			profile.GameState.profile.shards = 7;
			DataManager.I.SavePersistentData();

			string file = Path.Combine(folder, "persistentData.txt");
			string saved = File.ReadAllText(file);
			Assert.DoesNotContain("alice", saved);
			Assert.DoesNotContain("needstutorial", saved);

			TestGame.Start(folder);
			profile = DataManager.I.profileManager;
			Assert.Null(profile.GameState);
			DataManager.I.LoadPersistentData();
			Assert.Equal("alice", profile.Username);
			Assert.Equal("key-1", profile.AuthKey);
			Assert.Equal(7, profile.GameState.profile.shards);
			Assert.Equal(new[] { "KA", "KO", "ZE" }, profile.GameState.profile.team);
			Assert.Equal(new[] { "c_KA", "c_KO", "c_ZE" }, profile.GameState.unlocks);
			Assert.Equal(new[] { "0", "1", "0" }, profile.GameState.units[0].state);
			Assert.True(profile.PersistentData.TutorialInProgress);

			File.WriteAllText(file, saved.Substring(0, saved.Length / 2));
			DataManager.I.LoadPersistentData();
			Assert.Null(profile.GameState);
			Assert.Null(profile.AuthKey);
		}
	}
}

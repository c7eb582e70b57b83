/*
 * Starts the Facebook example scene with no server URL, runs one frame slice and drives its menus
 * through Host.Execute commands: logging an app event, asking for an app link and making a payment
 * whose refused result must appear among the labels.
 */
using Facebook.Unity;
using Facebook.Unity.Example;
using RenraVio.Example;
using UnityEngine;
using Xunit;

namespace RenraVio.Tests
{
	public class FacebookTests
	{
		[Fact]
		public void ExampleMenusLogAnEventGetALinkAndShowTheRefusedPayment()
		{
			Application.logToConsole = false;
			Host.Start(TestGame.NewDataFolder(), null, "Facebook");
			PlayerLoop.Run(Host.Slice);
			Assert.Equal("", Host.Execute("click Log FB App Event"));
			Assert.Equal(AppEventName.UnlockedAchievement, FB.LoggedEvents[FB.LoggedEvents.Count - 1].name);
			Assert.Equal("", Host.Execute("click Get App Link"));

			// The menu hands the refused payment to its result handler: logged and shown under it.
			Assert.Equal("", Host.Execute("type Product: sword"));
			int logged = LogView.Lines.Count;
			Assert.Equal("", Host.Execute("click Call Pay"));
			Assert.Contains(LogView.Lines[logged], GUILayout.labels);
		}
	}
}

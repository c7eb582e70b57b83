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
		public void ExampleMenusLogAnEventGetAnEmptyLinkAndPayAnswersUnpaid()
		{
			Application.logToConsole = false;
			Host.Start(TestGame.NewDataFolder(), null, "Facebook");
			PlayerLoop.Run(Host.Slice);
			Assert.Equal("", Host.Execute("click Log FB App Event"));
			Assert.Equal(AppEventName.UnlockedAchievement, FB.LoggedEvents[FB.LoggedEvents.Count - 1].name);
			Assert.Equal("", Host.Execute("click Get App Link"));
			Assert.Contains("Success: {}", GUILayout.labels);

			Assert.Equal("", Host.Execute("type Product: sword"));
			Assert.Equal("", Host.Execute("click Call Pay"));
			Assert.StartsWith("Cancelled with error: ", LogView.Lines[LogView.Lines.Count - 1]);
			Assert.Contains(LogView.Lines[LogView.Lines.Count - 1], GUILayout.labels);
		}
	}
}

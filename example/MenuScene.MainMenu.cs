// The host's part: the main menu's contents — the profile's score, shards, challenge level and
// team portraits, and the buttons to the collection and the settings.
using System.Linq;
using RenraVio.UI;
using UnityEngine;
using static RenraVio.Example.SceneKit;

namespace RenraVio.Example
{
	public static partial class MenuScene
	{
		static partial void BuildMainMenu(Transform root)
		{
			Transform menu = MenuOf(root, UIMenuType.MainMenu);

			Child<UIScore>(menu, "Score").textUI.gameObject.AddComponent<Animation>();
			Child<UICurrencyData>(menu, "Shards");
			Child<UIChallengeLevel>(menu, "ChallengeLevel");

			var team = Child<UITeamMainMenu>(menu, "Team");
			for (int i = 0; i < Host.appConfig.teamSize; i++)
				team.uiUnits.Add(Child<UIUnitPortrait>(team.transform, "Unit" + (i + 1)));

			Child<UIShowMenuButton>(menu, "CollectionButton").menuType = UIMenuType.Collection;
			Child<UIShowMenuButton>(menu, "SettingsButton").menuType = UIMenuType.Settings;
		}
	}
}

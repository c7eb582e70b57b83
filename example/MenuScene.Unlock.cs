// The host's part: the UnlockScreen modal as the game's scene holds it — the insert-code panel,
// the reveal (UIUnlockAnimationElement, clicked to skip) and the recap panel with the UIUnlockItem
// template that ShowUnlocksCO copies; and the main menu's button that opens it.
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;
using static RenraVio.Example.SceneKit;

namespace RenraVio.Example
{
	public static partial class MenuScene
	{
		static partial void BuildUnlockMenus(Transform root)
		{
			Child<UIShowMenuButton>(MenuOf(root, UIMenuType.MainMenu), "UnlockButton").menuType = UIMenuType.UnlockScreen;
			UIMenu menu = Menu(root, UIMenuType.UnlockScreen, true);
			var screen = menu.gameObject.AddComponent<UIUnlockScreen>();
			screen.insertCodePanelGO = Node("insertCodePanelGO", menu.transform);
			screen.animationElementPanelGO = Node("animationElementPanelGO", menu.transform);
			screen.unlockRecapPanelGO = Node("unlockRecapPanelGO", menu.transform);

			Transform insert = screen.insertCodePanelGO.transform;
			screen.inputCodeText = Label(insert, "inputCodeText", "UI_code_insert");
			screen.inputFieldUI = Child<InputField>(insert, "inputFieldUI");
			screen.inputFieldUI.gameObject.AddComponent<UIInputFieldClick>();
			screen.insertButton = Child<UIGenericButton>(insert, "insertButton");
			screen.closeButton = Child<UICloseModalButton>(insert, "closeButton");
			screen.hintButton = Child<UIHintButton>(insert, "hintButton");
			screen.hintButton.tooltip.gameObject.AddComponent<Animator>();
			Label(screen.hintButton.tooltip.transform, "Text", "UI_code_hint");
			screen.correctCodeText = Child<Text>(insert, "correctCodeText");
			screen.wrongCodeText = Child<Text>(insert, "wrongCodeText");

			screen.unlockAnimationElement = Child<UIUnlockAnimationElement>(screen.animationElementPanelGO.transform, "unlockAnimationElement");
			screen.popupAnimation = screen.unlockAnimationElement.gameObject.AddComponent<Animation>();
			// After the last reveal the screen stays on it; this button goes back to the insert-code panel.
			Child<Button>(screen.animationElementPanelGO.transform, "BackButton").onClick.AddListener(screen.ShowInsertCodePanel);
			screen.unlockItemPrefab = Child<UIUnlockItem>(screen.unlockRecapPanelGO.transform, "unlockItem");
		}
	}
}

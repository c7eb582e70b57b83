// The host's part: the collection — the list of cards by type, the details of one item with its
// info and combat tabs, skills, next and previous, swipe — and the skill details.
using RenraVio.UI;
using UnityEngine;
using UnityEngine.UI;
using static RenraVio.Example.SceneKit;

namespace RenraVio.Example
{
	public static partial class MenuScene
	{
		static partial void BuildCollectionMenus(Transform root)
		{
			BuildCollection(Menu(root, UIMenuType.Collection).transform);
			// The root is passed in as well, so that the item menu's UIRefreshNewContent can be
			// pointed at the whole interface root rather than at the menu.
			BuildCollectionItem(Menu(root, UIMenuType.CollectionItem).transform, root);

			Transform skillDetails = Menu(root, UIMenuType.SkillDetails, true).transform;
			// The details component goes on the Text object itself, not on a parent of it.
			Child<Text>(skillDetails, "Details").gameObject.AddComponent<UISkillDetails>();
			Child<UICloseModalButton>(skillDetails, "CloseButton").androidBackTriggered = true;
		}

		/// <summary>
		/// Builds the card list with its type tabs; the card is built inactive, so it shows only
		/// through the copies the list's slots make.
		/// </summary>
		static void BuildCollection(Transform menu)
		{
			// The card a slot spawns: a template the list's slots copy.
			var card = Child<UICard>(menu, "Card", false);
			card.gameObject.AddComponent<Animator>();

			var list = Child<UICollectionList>(menu, "List");
			list.gameObject.AddComponent<UIAnimEntrance>().autoTrigger = false;
			// Renaming the item template lets Host.Find address the list's entries as Item, or
			// Item#1, Item#2 and so on when several active siblings share the name.
			list.collectionItemButtonPrefab.name = "Item";
			Node("Slot", list.collectionItemButtonPrefab.transform).AddComponent<UIPrefabSlot>().prefab = card.gameObject;
			NewContentBadge(list.collectionItemButtonPrefab.transform);

			// The tab group is added by hand, not through Child, so its label and list are set
			// before Fill fills its other references; tabButtonPrefab can only be renamed after
			// that Fill.
			var tabs = Node("Tabs", menu).AddComponent<UICollectionTabGroup>();
			tabs.gameObject.AddComponent<HorizontalLayoutGroup>();
			tabs.label = "type";
			tabs.collectionList = list;
			Fill(tabs);
			tabs.tabButtonPrefab.name = "Tab";
			Child<Text>(tabs.tabButtonPrefab.transform, "Text");
			NewContentBadge(tabs.tabButtonPrefab.transform);

			BackButton(menu, UIMenuType.MainMenu);
		}

		/// <summary>
		/// A UINewContent marker holding a Bubble child, put on both the list's item template and
		/// the tab template.
		/// </summary>
		static void NewContentBadge(Transform parent)
		{
			Node("Bubble", Child<UINewContent>(parent, "NewContent").transform);
		}

		/// <summary>
		/// Builds the single-item view: a header of existing parts moved under it, locked and
		/// unlocked panels, the Info and Combat tabs, the unit stats, and next and previous
		/// buttons.
		/// </summary>
		static void BuildCollectionItem(Transform menu, Transform root)
		{
			Child<UIRefreshNewContent>(menu, "RefreshNewContent").parentGO = root.gameObject;

			var item = Child<UICollectionItemData>(menu, "ItemData");
			item.gameObject.AddComponent<SwipeDetector>();
			item.gameObject.AddComponent<SwipeCollection>();
			Transform header = Node("Header", item.transform).transform;
			// Move only reparents objects the component already created; it adds nothing new.
			Move(header, item.portrait, item.raylightsGO);
			Child<Image>(item.portrait.transform, "Image");
			item.portrait.lockedColor = Color.black;
			Child<Image>(Child<UIRaylight>(item.raylightsGO.transform, "Raylight").transform, "Ray");
			// Texts that read the item stay outside the tabs and the unlocked panel: a hidden one
			// finds no text to fill.
			var name = WithText<UILocalizedData>(header, "Name");
			name.prefix = "name";
			name.showEvenIfLocked = true;
			// Unlike the name and the element, the description is not set to show while the item
			// is locked.
			WithText<UILocalizedData>(header, "Description").prefix = "desc";
			var element = WithText<UILabeledData>(header, "Element");
			element.label = "element";
			element.showEvenIfLocked = true;

			// The locked panel gets a unit and a non-unit variant; only the unit variant holds the
			// shard cost and the unlock button.
			Move(item.lockedPanelGO.transform, item.lockedUnitPanel, item.lockedNonUnitPanel);
			Move(item.lockedUnitPanel.transform, item.shardsCostForUnlockText);
			Child<UIUnlockWithShardsButton>(item.lockedUnitPanel.transform, "UnlockWithShardsButton");

			Transform unlocked = item.unlockedPanelGO.transform;
			var tabs = Child<UICollectionItemTabGroup>(unlocked, "Tabs");
			tabs.gameObject.AddComponent<HorizontalLayoutGroup>();
			Child<UICollectionItemTabButton>(tabs.transform, "InfoTab").infoTabType = InfoTabType.Info;
			Child<UICollectionItemTabButton>(tabs.transform, "CombatTab").infoTabType = InfoTabType.Combat;

			// The unit's stats show on both tabs, for units only, locked ones too.
			var unit = Child<UICollectionItemSection>(item.transform, "UnitSection");
			unit.label = "type";
			unit.showingValues = new[] { "Selmebex" };
			// Each stat object is named after its label, so a path ends in, for example,
			// UnitSection/vitality.
			foreach (string stat in new[] { "level", "vitality", "attackPhysical", "defencePhysical", "attackElemental", "defenceElemental", "agility" })
				WithText<UIUnitLabeledData>(unit.transform, stat).label = stat;
			foreach (string formula in new[] { "maxhealth", "physicaldamage", "physicaldps", "elementalpower1", "elementalpower2" })
				WithText<UIUnitFormulaData>(unit.transform, formula).formulaName = formula;

			// The tab content objects are moved under the unlocked panel, beside the Tabs row that
			// switches them.
			Move(unlocked, item.infoTabGO, item.combatTabGO);
			item.infoTabGO.AddComponent<ScrollRect>();
			Child<UIArrayItemData>(item.infoTabGO.transform, "Badge").value = "gold";

			Child<Image>(item.infoTabGO.transform, "ExpBar").gameObject.AddComponent<UIUnitExpBar>();
			var hint = Child<UIHintButton>(item.infoTabGO.transform, "ExpHintButton");
			// Renamed so the tooltip can be found by path as ExpTooltip.
			hint.tooltip.name = "ExpTooltip";
			hint.tooltip.gameObject.AddComponent<Animator>();
			Label(hint.tooltip.transform, "Text", "UI_collection_exp_hint");
			BuildSkillPanel(item.combatTabGO.transform);

			// A left swipe triggers the first button (next), a right swipe the second (previous).
			var next = Unfilled<UICollectionNavigationButton>(item.transform, "NextButton");
			var previous = Unfilled<UICollectionNavigationButton>(item.transform, "PreviousButton");
			previous.direction = UICollectionNavigationButton.Direction.Previous;
			foreach (var button in new[] { next, previous })
			{
				button.buttonL = previous.gameObject;
				button.buttonR = next.gameObject;
				Fill(button);
			}

			BackButton(menu, UIMenuType.Collection);
		}

		/// <summary>
		/// Renames the panel's generated parts and moves the description into SkillPanelOpen, next
		/// to a button that opens the SkillDetails modal.
		/// </summary>
		static void BuildSkillPanel(Transform parent)
		{
			var panel = Child<UISkillPanel>(parent, "SkillPanel");
			panel.skill1Button.name = "Skill1Button";
			panel.skill2Button.name = "Skill2Button";
			panel.skill2Button.skillNumber = 1;
			panel.hidingPanelGO.name = "SkillPanelOpen";
			Move(panel.hidingPanelGO.transform, panel.descriptionText);
			Child<UIShowMenuButton>(panel.hidingPanelGO.transform, "DetailsButton").menuType = UIMenuType.SkillDetails;
		}

		/// <summary>
		/// Each part is a GameObject or a Component; for a component its transform is moved, and
		/// any other Object fails the cast.
		/// </summary>
		static void Move(Transform parent, params Object[] parts)
		{
			foreach (Object part in parts)
				(part is GameObject go ? go.transform : ((Component)part).transform).SetParent(parent);
		}

		/// <summary>A button whose references are set by hand before the rest are filled.</summary>
		static T Unfilled<T>(Transform parent, string name) where T : UIButton
		{
			// No Fill is called here, so the caller must call Fill once the hand-set references
			// are in place.
			GameObject go = Node(name, parent);
			go.AddComponent<Button>();
			go.AddComponent<Image>();
			return go.AddComponent<T>();
		}

		/// <summary>A component that shows its value in a text below it.</summary>
		static T WithText<T>(Transform parent, string name) where T : Component
		{
			// The value's Text child is always named Text, so its path ends in, for example,
			// Element/Text.
			var data = Child<T>(parent, name);
			Child<Text>(data.transform, "Text");
			return data;
		}
	}
}

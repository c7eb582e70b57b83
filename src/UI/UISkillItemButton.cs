/*
 * Skill button that passes clicks to onClick and, on refresh, loads its name and icon from the
 * item's unit data. Items without unit data leave it unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
	public class UISkillItemButton : UIButton, IUIUnlockable
	{
		public int skillNumber;
		public System.Action onClick;

		public Text skillText;
		public Image skillImage;

		protected override void OnTrigger()
		{
			onClick.Trigger();
		}

		public void RefreshItem(string key)
		{
			if(!Singleton<DataManager>.I.unitManager.HasUnitData(key)) {
				return;
			}

			// skillNumber counts from zero, so skill 0 reads name_skill1_ plus ItemKey and loads
			// icon 1.
			var unitData = Singleton<DataManager>.I.unitManager.GetPlayerUnitData(key);
			
			//Get text
			Localization.GetTextUI(skillText, "name_skill" + (skillNumber + 1) + "_" + unitData.ItemKey);

			//Get image
			var skillIcon = DataLoader.LoadSkillIcon(unitData.Element, skillNumber + 1);
			skillImage.sprite = skillIcon;
		}
	}
}

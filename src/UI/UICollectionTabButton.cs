/*
 * Header tab for one value of a collection label. Initialise sets the caption from the key "type_"
 * plus the value in lower case, so "Super" reads "type_super". It also filters the tab's
 * new-content badge by that type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
	public class UICollectionTabButton : UIButton
	{
		string labelValue;
		UICollectionTabGroup tabGroup;

		public string LabelValue
		{
			get { return labelValue; }
		}
		
		public void Initialise(UICollectionTabGroup tabGroup, string labelValue)
		{
			this.tabGroup = tabGroup;
			this.labelValue = labelValue;
			GetComponentInChildren<Text>().text = Localization.GetText("type_" + labelValue.ToLower(), true);

			UINewContent uiNewContent = GetComponentInChildren<UINewContent>(true);
			uiNewContent.filterLabel="type";
			uiNewContent.filterValue=labelValue;            
			uiNewContent.OnEnable();
		}

		protected override void OnTrigger()
		{
			tabGroup.SelectValue(labelValue);
		}
	}
}

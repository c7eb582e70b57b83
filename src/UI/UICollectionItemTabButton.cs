/*
 * Tab button on the detail screen that saves its InfoTabType in UISession and selects it in its
 * group. The group must call Initialise before the first click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
	public class UICollectionItemTabButton : UIButton
	{
		public InfoTabType infoTabType;
		
		UICollectionItemTabGroup tabGroup;

		protected override void OnTrigger()
		{
			UISession.I.SetCurrentSelectedCollectionTabType(infoTabType);
			tabGroup.SelectValue(infoTabType);
		}

		public void Initialise(UICollectionItemTabGroup tabGroup)
		{
			this.tabGroup = tabGroup;
			this.button = GetComponentInChildren<Button>();
		}
	}
}

using UnityEngine;

namespace RenraVio.UI
{
    public class UIInfoTabButton : UIButton {
		
		public InfoTabType infoTabType;
		
		UICollectionItemData collectionItemData;
		
		/// <summary>
		/// collectionItemData is the detail screen this button sits in, looked up on the first click.
		/// </summary>
		protected override void OnTrigger()
		{
			if (collectionItemData == null) collectionItemData = GetComponentInParent<UICollectionItemData>();
			collectionItemData.ShowInfoTab( infoTabType );
		}
    }
}

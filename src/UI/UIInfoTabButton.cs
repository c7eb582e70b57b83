using UnityEngine;

namespace RenraVio.UI
{
    public class UIInfoTabButton : UIButton {
		
		public InfoTabType infoTabType;
		
		UICollectionItemData collectionItemData;
		
		/// <summary>
		/// collectionItemData is never assigned in this class, so this call relies on it being set
		/// elsewhere.
		/// </summary>
		protected override void OnTrigger()
		{
			collectionItemData.ShowInfoTab( infoTabType );
		}
    }
}

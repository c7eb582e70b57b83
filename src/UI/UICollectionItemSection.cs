using UnityEngine;
using System.Linq;

namespace RenraVio.UI
{
	public class UICollectionItemSection : MonoBehaviour, IUIUnlockable
	{
		public string label;
		public string[] showingValues; 

		public void RefreshItem(string key)
		{
			var itemData = UISession.I.currentSelectedItem;

			// The section is visible only when the item's value for label is one of showingValues;
			// for example label "type" with ["Selmebex"].
			gameObject.SetActive(showingValues.Contains(itemData.Get(label)));
		}
	}
}

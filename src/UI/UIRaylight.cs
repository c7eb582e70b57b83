/*
 * Tints every active Image under this object for the given item. The tint is white by default, or
 * the element colour of the player's unit when the item key has unit data.
 */
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
	public class UIRaylight : MonoBehaviour, IUIUnlockable
	{
		

		public void RefreshItem(string key)
		{
			var itemData = Singleton<DataManager>.I.collectionManager.GetItem(key);

			Color color = Color.white;
			// Items without unit data, such as non-unit collection entries, stay white.
			bool hasUnitData = Singleton<DataManager>.I.unitManager.HasUnitData(itemData.key);
			if (hasUnitData)
			{   
				var playerUnitData = Singleton<DataManager>.I.unitManager.GetPlayerUnitData(itemData.key);
				color = ColorHelper.ElementToColor(playerUnitData.Element);
			}

			var images = GetComponentsInChildren<Image>();
			foreach (var image in images)
			{       
				image.color = color;
			}
		}
	}
}

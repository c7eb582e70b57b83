/*
 * Shows a unit's collection sprite in an Image. SetUnitData stores the unit and loads the sprite
 * at once; Key reads the stored unit, so SetUnitData must be called first.
 */
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIUnitPortrait : MonoBehaviour, IUnitUI
    {
        UnitData unitData;
        
        public Image portraitImage;

        public void SetUnitData(UnitData unitData)
        {
            this.unitData = unitData;

            RefreshState();
        }

        public string Key
        {
            get { return unitData.ItemKey; }
        }

        void RefreshState()
        {
            portraitImage.sprite = DataLoader.LoadCollectionSprite(Key);
        }
    }
}

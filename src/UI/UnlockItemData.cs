using UnityEngine;

namespace RenraVio.UI
{
    //l'intero pannello degli sblocchi si riempie con informazioni che arrivano da questa classe.
    // ogni campo di una unlocked card pesca da questo contenitore.
    public class UnlockItemData {

        public enum UnlockItemDataType {
            CollectionItem,
            SubItem,
            Bonus
        };

        //Tutti 
        public UnlockItemDataType dataType;
		public string unlockKey;
        //Da unlockTextData
        public string type;
        //Da unlockTextData
        public string name;
		public CollectionItem linkedCollectionItem;
        public int value;
        public Sprite mainSprite;
        public Sprite sideSprite;

		/// <summary>
		/// When set, the reward's linked item name and native-size image are not shown.
		/// </summary>
		public bool isMysterious;//messo il 2 settembre 2015
    }
}

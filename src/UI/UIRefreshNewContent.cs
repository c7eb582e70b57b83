using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    /// <summary>
    /// Recomputes every new-content marker below parentGO, including ones already enabled.
    /// </summary>
    public class UIRefreshNewContent : MonoBehaviour {
        public GameObject parentGO;
        public void OnEnable() {
            var allNews = parentGO.GetComponentsInChildren<UINewContent>();
            foreach(var item in allNews) {
                item.OnEnable();
            }
        }
    }

}

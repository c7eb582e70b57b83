/*
 * Keeps a scrollbar handle's offsets at zero whenever inspector values change. On enable, it sets
 * the parent Scrollbar, if there is one, to value 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIFixScrollHandle : MonoBehaviour {
        void OnValidate()
        {
            RectTransform rect = GetComponent<RectTransform>();
            rect.offsetMin = new Vector2(0f, 0f);
            rect.offsetMax = new Vector2(0f, 0f);

        }

        void OnEnable()
        {
            Scrollbar scrollbar = GetComponentInParent<Scrollbar>();
            if(scrollbar)
            {
                scrollbar.value = 1;
            }
        }
    }
}

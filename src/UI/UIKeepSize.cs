/*
 * Every frame after Update, sets both horizontal offsets to zero and keeps the vertical offsets.
 */
using UnityEngine;

namespace RenraVio.UI
{
    public class UIKeepSize : MonoBehaviour {

    	void LateUpdate () {
    		var rect = GetComponent<RectTransform>();
    		rect.offsetMin = new Vector2(0, rect.offsetMin.y);
    		rect.offsetMax = new Vector2(0, rect.offsetMax.y);
    	}
    }
}

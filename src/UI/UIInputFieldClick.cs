/*
 * Raises onClick for each pointer click on this object.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UIInputFieldClick : MonoBehaviour, IPointerClickHandler {
        public System.Action onClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            this.onClick.Trigger();
        }
    }
}

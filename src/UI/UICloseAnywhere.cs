/*
 * Closes the IOpenable on this object when the left mouse button is released on any frame in which
 * this component is active, including clicks on the object itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UICloseAnywhere : MonoBehaviour {
        IOpenable openable;

        private void Awake() {
            openable = GetComponent<IOpenable>();
        }

        private void LateUpdate() {
            if (isActiveAndEnabled && Input.GetMouseButtonUp(0)) {
                openable.Close();
            }
        }
    }
}

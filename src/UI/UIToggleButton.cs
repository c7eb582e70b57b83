/*
 * Button that flips isOn on each trigger and calls RefreshState, once more at Start, for
 * subclasses to react to the state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIToggleButton : UIButton
    {
        public bool isOn;

        protected virtual void Start()
        {
            RefreshState();
        }

        protected override void OnTrigger()
        {
            isOn = !isOn;
            RefreshState();
        }

        protected virtual void RefreshState() {
            
        }
    }
}

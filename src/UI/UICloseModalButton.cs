/*
 * Button that closes the most recently opened modal when it is triggered.
 */
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UICloseModalButton : UIButton {
       

        protected override void OnTrigger()
        {
            UIManager.I.CloseLatestModal(false);
        }
    }
}

/*
 * Button that asks the login handler for a guest login when it is triggered.
 */
using RenraVio.Battle;
using UnityEngine;

namespace RenraVio.UI
{
    public class UIPlayAsGuestButton : UIButton
    {
        protected override void OnTrigger()
        {
            UILoginHandler.I.RequestGuestLogin();
        }
    }
}

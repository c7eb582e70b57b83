/*
 * Button whose trigger does nothing, so its effect comes only from onPerformAction listeners.
 */
using RenraVio.Battle;
using UnityEngine;

namespace RenraVio.UI
{
    public class UIGenericButton : UIButton
    {
        protected override void OnTrigger()
        {
            
        }
    }
}

/*
 * Each hint button toggles its own tooltip, and all of them share one static slot. Opening a
 * tooltip through one button closes the tooltip tracked by another, so at most one tooltip opened
 * this way stays open.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIHintButton : UIButton
    {
        public UITooltip tooltip;
        /// <summary>
        /// Shared by every instance; null when no tooltip is tracked.
        /// </summary>
        public static UITooltip currentOpenTooltip;

        public static void ForceCloseAllTooltips ()
        {
            if (currentOpenTooltip != null)
            {
                currentOpenTooltip.Hide ();
                currentOpenTooltip = null;
            }
        }

        protected void Start ()
        {
            tooltip.gameObject.SetActive (false);
        }

        /// <summary>
        /// Disabling the button hides its tooltip and frees the shared slot if that tooltip held
        /// it.
        /// </summary>
        private void OnDisable ()
        {
            ForceClose();
        }
            
        protected override void OnTrigger ()
        {
            // Pressing the same button again closes its tooltip; pressing a different one closes
            // the tracked tooltip and opens its own.
            if (currentOpenTooltip == tooltip)
            {
                currentOpenTooltip.Close ();
                currentOpenTooltip = null;
            }
            else
            {
                if (currentOpenTooltip != null)
                {
                    currentOpenTooltip.Close ();
                }

                tooltip.Open ();
                currentOpenTooltip = tooltip;
            }
        }

        public void ForceClose ()
        {
            tooltip.gameObject.SetActive (false);
            // Clears the shared slot only when it tracks this button's tooltip.
            if (currentOpenTooltip == tooltip)
                currentOpenTooltip = null;
        }
    }
}

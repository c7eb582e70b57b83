/*
 * Battle tutorial step that ends after the player swipes to rotate. Entering finds the scene's
 * swipe rotation component and listens for swipes, and exiting stops listening to the same
 * component.
 */
using RenraVio.Battle.UI;
using UnityEngine;

namespace RenraVio.UI {
    public class RotationSwipeTutorialLogic : BattleTutorialLogic {

        SwipeRotation swipeRotation;
        bool performed;
       public override void CustomEnterLogic()
        {
            base.CustomEnterLogic();
            swipeRotation = FindObjectOfType<SwipeRotation>();
            swipeRotation.onSwipe += HandleSwipe;
        }

        public override void CustomExitLogic()
        {
            base.CustomExitLogic();
            swipeRotation.onSwipe -= HandleSwipe;
        }

        void HandleSwipe() {
            performed = true;
        }

        /// <summary>
        /// Reports one swipe and clears the flag, so each swipe ends only one check.
        /// </summary>
        public override bool CheckEndTrigger()
        {
            var ret = performed;
            if (ret)
                performed = false;
            return ret;
        }
    }
}

/*
 * Arena-entry button that chooses the match type and records it before the base opens its menu.
 */
using System;
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class UIEnterArenaButton : UIShowMenuButton {
        
        public MatchType matchType;

        /// <summary>
        /// Tutorial overrides challenge, which overrides random; Training still sets its type but
        /// shows no results screen.
        /// </summary>
        protected override void OnTrigger() {            
            var newMatchType = matchType;
            var send = true;
            // Only a Random button can become Challenge, for example Random with a pending
            // challenge; tutorial then overrides either.
            if (matchType == MatchType.Random && DataManager.I.matchManager.IsNextMatchChallange()) {
                newMatchType = MatchType.Challenge;
            }
            if (DataManager.I.profileManager.IsTutorial) {
                newMatchType = MatchType.Tutorial;
            }
            // Tests the configured type, so a Training button also gets send set to false when
            // tutorial replaces its type.
            if (matchType == MatchType.Training) {
                send = false;
            }
            DataManager.I.matchManager.SetMatchType(newMatchType, send);
            base.OnTrigger();
        }
    }
}

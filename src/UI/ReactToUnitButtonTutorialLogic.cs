/*
 * Button-driven tutorial step that can find its button itself: the card of the unit entry whose
 * key matches, from the team panel or the unit list.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI {
    public class ReactToUnitButtonTutorialLogic : ReactToButtonTutorialLogic {
        public string key;
        public bool getFromTeam;

        public override void CustomEnterLogic()
        {
            // The lookup runs only while no button is set, and it must come before base subscribes
            // to it.
            if(button == null) {
                if (getFromTeam) {
                    // First throws when no entry has the key.
                    button = UITeamManagement.I.playerTeam.Buttons.First(x => x.Key == key).Card;
                }else {
                    button = UITeamManagement.I.unitList.Buttons.First(x => x.Key == key).Card;
                }
            }

            base.CustomEnterLogic();
        }
    }
}

/*
 * When enabled, shows the win or lose object according to the latest match result. The rays object
 * is optional and shows only on a win.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace RenraVio.UI
{
    public class UIWinLoseSwitch : MonoBehaviour
    {
        public GameObject winGO;
        public GameObject loseGO;
        public GameObject raysGo;


        private void OnEnable()
        {
            var playerWon = Singleton<DataManager>.I.matchManager.LatestMatchResult.playerWon;

            winGO.SetActive(playerWon);
            loseGO.SetActive(!playerWon);

            if (raysGo != null)
            {
                raysGo.SetActive(playerWon);
            }
        }
    }
}

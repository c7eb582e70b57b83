/*
 * Fills the end-of-match recap. The shards panel shows only when the gain is positive and shards
 * are not disabled. The challenge level animates up only after a won challenge match. The score
 * change always animates from previousScore.
 */
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIEndMatchRecap : MonoBehaviour
    {
        public UIChallengeLevel uiChallengeLevel;
        public UIScore uiScore;

        public GameObject shardsGainPanel;
        public Text shardsGainText;

        public void Show(MatchResult latestMatchResults, int previousScore)
        {
            if (latestMatchResults.shardsGain>0 && !MonoSingleton<ConfigManager>.I.appConfig.disableElestarShards)
            {
                shardsGainPanel.gameObject.SetActive(true);
                shardsGainText.text = latestMatchResults.shardsGain.ToString();   
            }
            else
            {
                shardsGainPanel.gameObject.SetActive(false);
            }
            
            
            if (latestMatchResults.matchType == MatchType.Challenge && latestMatchResults.playerWon)
            {
                uiChallengeLevel.AnimateChallangeUp();
            }    

            // Runs on every Show, whatever the match type or result.
            uiScore.AnimateScoreChange(previousScore);
        }
    }
}

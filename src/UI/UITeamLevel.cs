/*
 * Shows a team's summed unit level, hiding itself for enemy teams unless the match is a Challenge;
 * for player teams it always shows.
 */
using RenraVio.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UITeamLevel : MonoBehaviour
    {
        public Text levelNumberTextUI;

        public bool isEnemy;

        public void Refresh(TeamData team)
        {
            bool visible = true;

            if (isEnemy && Singleton<DataManager>.I.matchManager.MatchConfig.MatchType != MatchType.Challenge)
                visible = false;

            gameObject.SetActive(visible);
            
            // The text is updated even when the object has just been hidden.
            levelNumberTextUI.text = team.SumTeamLevel.ToString();
        }
    }
}

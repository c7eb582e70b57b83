/*
 * Pauses the battle while this menu is active and resumes it when the menu is hidden. Without a
 * BattleManager it does nothing.
 */
using UnityEngine;
using RenraVio.Battle;

namespace RenraVio.UI
{
    public class UIPauseMenu : MonoBehaviour
    {
		private void OnEnable()
		{
			if(MonoSingleton<BattleManager>.I == null) return;
			MonoSingleton<BattleManager>.I.PauseBattle();
		}
		
		private void OnDisable()
		{
			if(MonoSingleton<BattleManager>.I == null) return;
			MonoSingleton<BattleManager>.I.ResumeBattle();
		}
    }
}

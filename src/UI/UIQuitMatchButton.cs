/*
 * Quits the current battle from the pause menu: training battles quit at once, and others first
 * ask the player to confirm. Time scale is set back to 1 before quitting or asking.
 */
using RenraVio.Battle;

namespace RenraVio.UI
{
    public class UIQuitMatchButton : UIButton
    {
        protected override void OnTrigger()
        {
            BattleManager bm = MonoSingleton<BattleManager>.I;
            
            if (bm.IsTrainingBattle)
            {
                MonoSingleton<UIManager>.I.CloseLatestModal(withSound: false);
                UnityEngine.Time.timeScale = 1f;
                bm.QuitBattle();
            }
            else
            {
                // The pause is stopped and time restored before the popup appears; the cancel
                // callback does nothing, so cancelling leaves the battle running.
                bm.StopActualPause();
                UnityEngine.Time.timeScale = 1f;
                
                MonoSingleton<UISession>.I.ShowUserConfirmation("UI_popup_exit_title", "UI_popup_exit", () =>
                {
                    MonoSingleton<UIManager>.I.CloseLatestModal(withSound: false);
                    bm.QuitBattle();
                },
                () =>
                {
                    // Cancelled
                });
            }
        }
    }
}

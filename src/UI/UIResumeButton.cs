/*
 * Resumes play by restoring normal time scale and closing the topmost modal.
 */
namespace RenraVio.UI
{
    public class UIResumeButton : UIButton
    {
        protected override void OnTrigger()
        {
            UnityEngine.Time.timeScale = 1f;
            MonoSingleton<UIManager>.I.CloseLatestModal(withSound: false);
        }
    }
}

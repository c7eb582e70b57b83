/*
 * Settings toggle that lets the base class move the handle and then switches sound effects to
 * match its state.
 */
namespace RenraVio.UI
{
    /// <summary>
    /// Toggles the sound effects on and off.
    /// </summary>
    public class UIToggleSFXButton : UIToggleSettingsButton
    {
        protected override void RefreshState () 
        {
            base.RefreshState ();
            
            if (isOn)
            {
                SFXManager.I.SetSFXsOn ();
                // The click sound plays after effects are switched on, so turning them on gives
                // audible feedback and turning them off stays silent.
                SFXManager.I.PlaySFX (UISound.Generic);
            }
            else
            {
                SFXManager.I.SetSFXsOff ();
            }
        }
    }
}

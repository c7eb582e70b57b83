/*
 * Settings toggle that lets the base class move the handle and then turns the music on or off to
 * match its state.
 */
namespace RenraVio.UI
{
    /// <summary>
    /// Toggles the music on and off.
    /// </summary>
    public class UIToggleMusicButton : UIToggleSettingsButton
    {
        protected override void RefreshState () 
        {
            base.RefreshState ();
            
            if (isOn)
            {
                MusicManager.I.SetMusicOn ();
            } 
            else
            {
                MusicManager.I.SetMusicOff ();
            }
        }
    }
}

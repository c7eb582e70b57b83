/*
 * Debug overlay that is shown only when the app config enables it. Every frame it rewrites its
 * text with the auth and online state, the user type, the match result-screen setting and the
 * profile summary.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIOnlineStatus : MonoBehaviour
    {
        public Text textUI;

        private void Awake ()
        {
            // Deactivating the object in Awake also stops Update, so none of the per-frame reads
            // run when the flag is off.
            if (!MonoSingleton<ConfigManager>.I.appConfig.showOnlineStatus)
            {
                gameObject.SetActive (false);
            }
        }

        public void Update ()
        {
            bool isAuthenticated = Singleton<DataManager>.I.profileManager.IsLogged;
            bool isGuest = Singleton<DataManager>.I.profileManager.IsGuest;
            bool isOnline = Singleton<DataManager>.I.profileManager.IsOnline;


            // display: auth? Y/N, online? Y/N

            textUI.text = "Authenticated? " + (isAuthenticated ? ("Y (Key: " + Singleton<DataManager>.I.profileManager.AuthKey.Substring (0, 3) + "..)") : "N");
            textUI.text += "\nOnline?: " + (isOnline ? "Y" : "N");

            string userType;
            // Three cases: an authenticated guest reads Light, an authenticated non-guest shows
            // the username, and without auth the text reads Offline guest whatever IsGuest says.
            if (isAuthenticated)
            {
                userType = isGuest ? "Light" : ("Real (" + Singleton<DataManager>.I.profileManager.Username + ")");
            }
            else
            {
                userType = "Offline guest";
            }

            textUI.text += "\nUser Type: " + userType;
            textUI.text += "\nWill show result screen: " + Singleton<DataManager>.I.matchManager.MatchConfig.showResultsScreen;
            textUI.text += "\n" + Singleton<DataManager>.I.profileManager.GameState.profile.ToString ();
        }
    }
}

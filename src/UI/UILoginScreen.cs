/*
 * A login form. Awake wires the submit button once, and each enable clears both fields and
 * pre-fills the last user if one is stored. A submit starts a coroutine that shows the loading
 * menu and builds the login input from the device identifier, password and user name. It then
 * either fakes a 200 response or, optionally after registering, awaits the real login. Finally it
 * closes the loading modal and plays success or error feedback based on the response.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UILoginScreen : MonoBehaviour
    {
        [Header("Input")] 
        public InputField userInputFieldUI;
        public InputField passwordInputFieldUI;
        public Button insertButton;

        // -- Unity Event Functions --
        void Awake()
        {
            // Added in Awake rather than OnEnable, so re-enabling the screen does not add a second
            // listener.
            insertButton.onClick.AddListener(HandleLoginAttempt);
        }

        void OnEnable()
        {
            //user input
            userInputFieldUI.text = string.Empty;
           
            //password
            passwordInputFieldUI.text = string.Empty;
            
            // The password is always cleared; the user field is filled only when a previous user
            // is stored.
            if (Singleton<DataManager>.I.profileManager.HasLastUser)
            {
                userInputFieldUI.text = Singleton<DataManager>.I.profileManager.LastUser;
            }
        }

        void HandleLoginAttempt()
        {
            StartCoroutine(HandleLoginAttemptCO());
        }
        
        IEnumerator HandleLoginAttemptCO()
        {
            MonoSingleton<UIManager>.I.ShowMenu(UIMenuType.Loading);
            
            var inputData = new ProfileManager.LoginInputData
            {
                i = SystemInfo.deviceUniqueIdentifier,
                p = passwordInputFieldUI.text,
                u = userInputFieldUI.text,
            };
            
            if (MonoSingleton<ConfigManager>.I.appConfig.verboseLogin)
            {
                // Only the user name is logged, and only when verboseLogin is set.
                Debug.Log("Login - trying to login user "+userInputFieldUI.text);   
            }
            
            var response = new ResponseWrapper<ProfileManager.LoginResponseData>();
            if (MonoSingleton<ConfigManager>.I.appConfig.fakeLogin)
            {
                // Skips both register and login and builds the response locally, with status 200
                // and empty content.
                response.status = 200;
                response.content = new ProfileManager.LoginResponseData();
            }
            else
            {
                var rInputData = new ProfileManager.RegisterInputData
                {
                    i = SystemInfo.deviceUniqueIdentifier,
                    p = passwordInputFieldUI.text,
                    u = userInputFieldUI.text,
                };

                if (MonoSingleton<ConfigManager>.I.appConfig.autoRegister)
                {
                    // Registration finishes before the login starts. It is given null for its
                    // response, so its result is not checked here and the login follows either
                    // way.
                    yield return StartCoroutine(Singleton<DataManager>.I.profileManager.RegisterCO(rInputData, null));   
                }
                
                // LoginCO writes its result into the response object passed in, which is checked
                // below.
                yield return StartCoroutine(Singleton<DataManager>.I.profileManager.LoginCO(inputData,response));
            }

            // Assumes the loading menu opened above is still the most recent modal.
            MonoSingleton<UIManager>.I.CloseLatestModal(); //close the loading

            if (response.Success())
            {
                SFXManager.I.PlaySFX(UISound.Success);
                MonoSingleton<UILoginHandler>.I.ShowWelcomeFeedback();
            }
            else
            {
                SFXManager.I.PlaySFX(UISound.Error);
                MonoSingleton<UISession>.I.ShowError(response.VisibleErrorType, response.ErrorCode);
            }
        }
    }
}

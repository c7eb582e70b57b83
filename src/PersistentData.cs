/*
 * Serializable struct of account fields and game state that JsonUtility can write as one JSON
 * object.
 */
using System;

namespace RenraVio
{
    [Serializable]
    public struct PersistentData
    {
        public string AuthKey;
        public string Username;
        public GameState GameState;
        public bool IsGuest;
        public string LastUser;
        public TempGameState TempGameState;

        //not serializable, wrapper around serializable value
        public bool TutorialInProgress
        {
            // Any value other than "Y", including null, reads as false; the setter writes "Y" or
            // "N".
            get { return GameState.profile.needstutorial == "Y"; }
            set { GameState.profile.needstutorial = (value ? "Y" : "N"); }
        }
    }
}

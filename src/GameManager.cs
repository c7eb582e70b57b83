/*
 * Drives game start-up and a debug cheat. Initialise sets up localization and keeps the screen
 * awake. InitGame runs data initialisation, battle formula setup and sprite preloading, in that
 * order, as one coroutine, and only then sets Loaded. ClearData drops Loaded and stops the
 * coroutines of the battle flow, login and UI managers. The cheat in Update edits unit data,
 * copies it into the game state and sends that state to the server.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using RenraVio.Battle;
using RenraVio.UI;

namespace RenraVio
{
	public class GameManager : MonoSingleton<GameManager>
    {
		public bool verbose;

        bool loaded;
        public bool Loaded { get { return loaded; } }

        public float LoadingProgression
        {
            get
            {
                return DataManager.I.LoadingProgression;
            }
		}

        List<Sprite> loadedSprites;

		#region INIT
		protected override void Initialise()
		{
            // language init
            Localization.Initialise();

            // set screen timeout off
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        
        #region CLEAR
        public void ClearData()
        {
            loaded = false;
            DataManager.I.ClearData();
            BattleFlowManager.I.StopAllCoroutines();
            UILoginHandler.I.StopAllCoroutines();
            UIManager.I.StopAllCoroutines();
        }
        #endregion
        #endregion


        public void InitGame()
        {
            // Loaded stays false while the coroutine runs, so callers can poll it together with
            // LoadingProgression.
            loaded = false;
            StartCoroutine(InitGameCO());
        }


        #region INIT GAME START
        public IEnumerator InitGameCO()
        {
			// Each step waits for the previous one: formulas are set up only after data
			// initialisation, and preloading reads the collection items after both.
			yield return StartCoroutine(DataManager.I.InitialiseDataCO());
			BattleFormulas.InitialiseData();
            yield return StartCoroutine(PreloadDataCO());

            BattleFormulas.PrintStats();

            loaded = true;


            // Check if batlle already active (scene loaded before login)
            var battleFlowManager = FindObjectOfType<BattleFlowManager>();
            // Only a BattleFlowManager already present in the scene is told to check for an
            // automatic battle, and only after Loaded is true.
            if (battleFlowManager != null)
                battleFlowManager.CheckAutoBattle();
        }


        IEnumerator PreloadDataCO()
        {
            // Four sprites per collection item are loaded within one frame and held in this list;
            // the single yield only ends the coroutine a frame later.
            loadedSprites = new List<Sprite>();
            var items = DataManager.I.collectionManager.Items;
            foreach (var collItem in items)
            {
                loadedSprites.Add(DataLoader.LoadUnitBattleSprite(collItem.key));
                loadedSprites.Add(DataLoader.LoadCollectionSprite(collItem.key));
                loadedSprites.Add(DataLoader.LoadCardIcon(collItem.key));
                loadedSprites.Add(DataLoader.LoadCardPortrait(collItem.key));
            }
            yield return null;
        }
		#endregion


		#region DEBUG
		public void Update()
		{
            #region CHEATS
                    // Only with debugAddExp enabled, F1 gives every unit 5000 experience and
                    // counts one more battle, since the loop runs once.
                    if (ConfigManager.I.appConfig.debugAddExp && Input.GetKeyDown(KeyCode.F1))
                    {
                        Debug.LogError("Cheat: Adding exp to all Units!");
                        DataManager.I.unitManager.UnitDatas.ForEach(x => x.AddExperience(5000));

                        for (int i = 0; i < 1; i++)
                        {
                            DataManager.I.profileManager.IncreaseBattleNumber();
                        }

                        foreach (var unitData in DataManager.I.unitManager.UnitDatas)
                        {
                            // Units are matched to state entries by server code; a unit with no
                            // entry is left out of the state that gets sent.
                            GameState.UnitState stateUnit = DataManager.I.profileManager.GameState.units.FirstOrDefault(x => x.key == unitData.Item.GetServerCode());

                            if (stateUnit != null)
                            {
                                stateUnit.Level = unitData.LevelIgnoreTutorial;
                                stateUnit.Experience = unitData.Experience;
                            }
                        }
                        // Sends the edited state, then asks for the status back after the update.
                        StartCoroutine(UpdateThenRequestStatusCO());
                
                    }

			#endregion CHEATS            
        }

        IEnumerator UpdateThenRequestStatusCO()
        {
            // Yielding the nested coroutines makes the status request wait until the update has
            // finished.
            yield return DataManager.I.profileManager.GameUpdateCO(new ProfileManager.GameUpdateInputData { k = DataManager.I.profileManager.AuthKey, gamestatus = DataManager.I.profileManager.GameState });
            yield return DataManager.I.profileManager.GameStatusCO(new ProfileManager.GameStatusInputData { k = DataManager.I.profileManager.AuthKey });
        }
		#endregion
	}
}

/*
 * Keeps the player's login session and game progress in step with a game server. Session values
 * such as the key, user name and game state live on a shared PersistentData object that this class
 * only forwards to. Every server call goes through AuthRequestCO, which passes a request path, an
 * input object and a response wrapper to DataManager and clears IsOnline on failure. On success,
 * the login, registration, status and update calls store what the server returned and hand its
 * LoginConfig to HandleLoginConfig, which downloads any config sheet whose version differs from
 * the local one. Key errors and server-sync errors end in KickUserCO, which shows an error and
 * sends the player back to the logo screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RenraVio.Battle;
using UnityEngine;

namespace RenraVio
{
    /// <summary>
    /// Wraps every server call as a coroutine, so callers must run these methods with yield return
    /// or StartCoroutine for any request to be sent.
    /// </summary>
    public class ProfileManager
    {
        /// <summary>
        /// Must be assigned before any of the forwarding properties below are read or set, or they
        /// throw a NullReferenceException.
        /// </summary>
        public PersistentData PersistentData;
        /// <summary>
        /// Read from the app config on each access, so turning verbose login on or off at run time
        /// takes effect on the next request.
        /// </summary>
        private bool verbose => MonoSingleton<ConfigManager>.I.appConfig.verboseLogin;

        public GameState GameState
        {
            get => PersistentData.GameState;
            set => PersistentData.GameState = value;
        }

        public TempGameState TempGameState
        {
            get => PersistentData.TempGameState;
            set => PersistentData.TempGameState = value;
        }

        public string AuthKey
        {
            get => PersistentData.AuthKey;
            set => PersistentData.AuthKey = value;
        }

        /// <summary>
        /// True for both null and "" keys; Logout stores string.Empty, so a logged-out profile
        /// reports true here.
        /// </summary>
        public bool AuthKeyIsNull => string.IsNullOrEmpty(AuthKey);

        public string Username
        {
            get => PersistentData.Username;
            set => PersistentData.Username = value;
        }

        public bool IsGuest
        {
            get => PersistentData.IsGuest;
            set => PersistentData.IsGuest = value;
        }

        public string LastUser
        {
            get => PersistentData.LastUser;
            set => PersistentData.LastUser = value;
        }

        /// <summary>
        /// LastUser is not cleared by Logout, so this stays true after a logout.
        /// </summary>
        public bool HasLastUser => !String.IsNullOrEmpty(LastUser);

        /// <summary>
        /// Comes from Unity and is sent as the device value in last-user and light-register
        /// requests.
        /// </summary>
        public string DeviceID => SystemInfo.deviceUniqueIdentifier;

        /// <summary>
        /// Set to true at the start of every request and back to false when that request reports an
        /// error, so it reflects only the most recent call.
        /// </summary>
        public bool IsOnline { get; private set; }
        
        public bool IsLogged { get; private set; }

        /// <summary>
        /// False for guests and for anyone not logged in.
        /// </summary>
        public bool IsLoggedAsRealUser => IsLogged && !IsGuest;

        public bool ManualTutorial;
        /// <summary>
        /// The checks run in a fixed order: a manual start wins over everything, disableTutorial
        /// wins over forceTutorialOn, and only then is the stored flag used. For example, with
        /// ManualTutorial false and both config switches on, the result is false.
        /// </summary>
        public bool IsTutorial
        {
            get
            {
                if(ManualTutorial)
                    return true;
                
                if (MonoSingleton<ConfigManager>.I.appConfig.disableTutorial)
                {
                    // Reading the property with tutorials disabled also clears the stored flag, so
                    // it stays off after disableTutorial is turned back off.
                    PersistentData.TutorialInProgress = false;
                    return false;
                }

                if (MonoSingleton<ConfigManager>.I.appConfig.forceTutorialOn)
                    return true;

                return PersistentData.TutorialInProgress;
            }
        }

        public Action onStartTutorial;
        /// <summary>
        /// Sets ManualTutorial first so IsTutorial already reads true while the controller and the
        /// onStartTutorial listeners run.
        /// </summary>
        public void StartTutorial()
        {
            ManualTutorial = true;
            MonoSingleton<UI.TutorialController>.I.StartIt();
            onStartTutorial.Trigger();
        }

        public Action onFinishTutorial;
        /// <summary>
        /// Clears both the manual and the stored tutorial flags before the listeners run, then
        /// tells the server the tutorial is done using the current AuthKey.
        /// </summary>
        public IEnumerator FinishTutorialCO()
        {
            ManualTutorial = false;
            PersistentData.TutorialInProgress = false;
            MonoSingleton<UI.TutorialController>.I.ResetIt();
            onFinishTutorial.Trigger();
            yield return TutorialFinishCO(new TutorialFinishInputData
            {
                k = AuthKey,
            });
        }

        /// <summary>
        /// Logout runs first because it resets IsGuest to false and saves; IsGuest is set to true
        /// only after that. Requires GameState and GameState.profile to be non-null, since only the
        /// unlocks, team and units are replaced.
        /// </summary>
        public void CleanupOfflineGameState()
        {
            DataManager.I.profileManager.Logout();
            DataManager.I.profileManager.IsGuest = true;
            GameState.unlocks = new[] {"c_KA", "c_KO", "c_ZE"};
            GameState.profile.team = new[] {"KA", "KO", "ZE"};
            GameState.units = new[]
            {
                new GameState.UnitState()
                {
                    Experience = 0,
                    key = "KA",
                    Level = 1,
                    NBattles = 0
                },
                new GameState.UnitState()
                {
                    Experience = 0,
                    key = "KO",
                    Level = 1,
                    NBattles = 0
                },
                new GameState.UnitState()
                {
                    Experience = 0,
                    key = "ZE",
                    Level = 1,
                    NBattles = 0
                }
            };
            // Refreshed after all three arrays are in place, so the profile never shows a team
            // without matching unit entries.
            DataManager.I.RefreshProfile();
        }

        /// <summary>
        /// Builds a fresh profile with the same three starting units as CleanupOfflineGameState and
        /// marks it as needing the tutorial. It replaces the state objects without contacting the
        /// server or saving.
        /// </summary>
        public void RegenerateInitialGameState()
        {
            // Both state objects are replaced, not edited, so anything that still holds a
            // reference to the old ones will not see these values.
            TempGameState = new TempGameState();
         
            GameState = new GameState();

            GameState.profile = new GameState.ProfileState();
            GameState.profile.team = new string[] {"KA", "KO", "ZE"};
            GameState.unlocks = new string[] {"c_KA", "c_KO", "c_ZE"};
            GameState.profile.needstutorial = "Y";

            GameState.units = new GameState.UnitState[]
            {
                new GameState.UnitState()
                {
                    Experience = 0,
                    key = "KA",
                    Level = 1,
                    NBattles = 0
                },
                new GameState.UnitState()
                {
                    Experience = 0,
                    key = "KO",
                    Level = 1,
                    NBattles = 0
                },
                new GameState.UnitState()
                {
                    Experience = 0,
                    key = "ZE",
                    Level = 1,
                    NBattles = 0
                }
            };
        }

        /// <summary>
        /// Sets a logged-in, non-guest session locally without any request and without saving
        /// PersistentData.
        /// </summary>
        public void FakeLogin()
        {
            Username = "Test1234";
            AuthKey = "Test1234";
            IsLogged = true;
            IsGuest = false;
        }

        /// <summary>
        /// A null input or an empty data.k falls back to the stored AuthKey, so CheckAutoLoginCO
        /// and a bare call both log in with the saved key.
        /// </summary>
        public IEnumerator LoginByKeyCO(LoginByKeyInputData data = null)
        {
            if (data == null)
                data = new LoginByKeyInputData();
            if (String.IsNullOrEmpty(data.k))
                data.k = AuthKey;

            var response = new ResponseWrapper<LoginByKeyResponseData>();

            yield return AuthRequestCO("login/bykey", data, response);
            if (response.Success())
            {
                IsLogged = true;
                // The response has no user name, so the name from the last login on this device is
                // shown.
                Username = LastUser;
                GameState = response.content.gamestatus;
                yield return HandleLoginConfig(response.content.config);
                DataManager.I.RefreshProfile();
            }
        }

        /// <summary>
        /// Saves at once, so a cleared key is not reused by auto-login on the next start. LastUser
        /// and the game state are kept.
        /// </summary>
        public void Logout()
        {
            Username = string.Empty;
            AuthKey = string.Empty;
            IsLogged = false;
            IsGuest = false;
            DataManager.I.SavePersistentData();
        }

        /// <summary>
        /// On success both Username and LastUser take the name sent in data.u, and the server's key
        /// replaces the stored one. On failure only IsOnline changes.
        /// </summary>
        public IEnumerator LoginCO(LoginInputData data, ResponseWrapper<LoginResponseData> response)
        {
            yield return AuthRequestCO("login", data, response);

            if (response.Success())
            {
                IsLogged = true;
                IsGuest = false;
                Username = data.u;
                LastUser = data.u;
                AuthKey = response.content.key;
                GameState = response.content.gamestatus;
                yield return HandleLoginConfig(response.content.config);
                DataManager.I.RefreshProfile();
            }
        }

        /// <summary>
        /// The ua and pa fields are always overwritten before sending, so values set by the caller
        /// are replaced. A success stores the key and saves, but it leaves the game state and user
        /// name as they were.
        /// </summary>
        public IEnumerator RegisterCO(RegisterInputData data, ResponseWrapper<RegisterResponseData> response = null)
        {
            if (response == null)
                response = new ResponseWrapper<RegisterResponseData>();
            
            data.ua = "Service";
            data.pa = "<SERVICE_PASSWORD>";
            yield return AuthRequestCO("register", data, response);
            
            if (response.Success())
            {
                IsLogged = true;
                AuthKey = response.content.key;
                yield return HandleLoginConfig(response.content.config);
                DataManager.I.SavePersistentData();
            }
        }

        /// <summary>
        /// A successful reply logs the device in as a guest and takes the server's key and game
        /// state.
        /// </summary>
        public IEnumerator LightRegisterGetCO(LightRegisterGetInputData data, ResponseWrapper<LightRegisterGetResponseData> response)
        {
            string request = "register/light/get";
            yield return AuthRequestCO(request, data, response);

            if (response.Success())
            {
                IsLogged = true;
                IsGuest = true;
                AuthKey = response.content.key;
                GameState = response.content.gamestatus;
                yield return HandleLoginConfig(response.content.config);
                DataManager.I.RefreshProfile();
            }
        }

        /// <summary>
        /// Default light registration for this device with forceAdd off and a throwaway response
        /// wrapper.
        /// </summary>
        public IEnumerator LightRegisterCO()
        {
            yield return LightRegisterCO(new LightRegisterInputData {i = DeviceID}, false, new ResponseWrapper<LightRegisterResponseData>());
        }

        /// <summary>
        /// forceAdd switches the path from "register/light" to "register/light/add". The key-error
        /// check runs whether or not the request succeeded.
        /// </summary>
        public IEnumerator LightRegisterCO(LightRegisterInputData data, bool forceAdd, ResponseWrapper<LightRegisterResponseData> response)
        {
            string request = "register/light";
            if (forceAdd)
                request += "/add";
            data.ua = "Service";
            data.pa = "<SERVICE_PASSWORD>";
            yield return AuthRequestCO(request, data, response);

            if (response.Success())
            {
                IsLogged = true;
                IsGuest = true;
                AuthKey = response.content.key;
                // Takes the first user name the server lists, or empty when the list is empty; a
                // null list would throw.
                LastUser = response.content.users.Length > 0 ? response.content.users[0] : string.Empty;
                yield return HandleLoginConfig(response.content.config);
                DataManager.I.RefreshProfile();
            }
            yield return CheckForKeyErrorCO(response);
        }

        /// <summary>
        /// Replaces the local game state with the server's copy on success, then checks for a key
        /// error in either case.
        /// </summary>
        public IEnumerator GameStatusCO(GameStatusInputData data, ResponseWrapper<GameStatusResponseData> response = null)
        {
            if (response == null)
                response = new ResponseWrapper<GameStatusResponseData>();
            
            yield return AuthRequestCO("gamestatus", data, response);

            if (response.Success())
            {
                GameState = response.content.gamestatus;
                yield return HandleLoginConfig(response.content.config);
                DataManager.I.RefreshProfile();
            }
            yield return CheckForKeyErrorCO(response);
        }

        /// <summary>
        /// Tutorial matches return before the battle count rises; UpdateGameStateAfterBattleCO
        /// counts them instead, so every battle is counted once, either at start or at end.
        /// </summary>
        public IEnumerator UpdateGameStateBeforeBattleCO()
        {
            DataManager.I.SavePreviousScore();
            var gameState = DataManager.I.GetGameState();

            // Copies the current player team into the game state before the match, even for
            // tutorials.
            gameState.UpdatePlayerTeam(DataManager.I.teamManager.PlayerTeam);

            if (DataManager.I.matchManager.MatchConfig.MatchType == Battle.MatchType.Tutorial)
            {
                yield break;
            }
            
            IncreaseBattleNumber();
        }

        /// <summary>
        /// Adds one to the profile total and one to NBattles of each unit in the player team. First
        /// throws InvalidOperationException if a team unit's server code has no entry in
        /// gameState.units.
        /// </summary>
        public void IncreaseBattleNumber()
        {
            var gameState = DataManager.I.GetGameState();
            gameState.profile.totalbattles ++;
            foreach (var playerTeamUnit in DataManager.I.teamManager.PlayerTeam.Units)
            {
                var unit = gameState.units.First(x => x.key == playerTeamUnit.Item.GetServerCode());
                unit.NBattles++;
            }
        }

        /// <summary>
        /// Applies a finished match to the local game state, builds battle statistics, and then
        /// pushes both to the server, retrying until the upload succeeds or the player chooses to
        /// go on.
        /// </summary>
        public IEnumerator UpdateGameStateAfterBattleCO(MatchResult latestMatchResults)
        {
            GameState gameState = DataManager.I.GetGameState();
            
            gameState.UpdatePlayerTeam(DataManager.I.teamManager.PlayerTeam);

            // A win adds one to the streak and to the win total, and a loss resets the streak to
            // zero; for example, a streak of 4 followed by a loss becomes 0.
            if (latestMatchResults.playerWon)
            {
                gameState.profile.winstreak++;
                gameState.profile.totalwins ++;
            }
            else
            {
                gameState.profile.winstreak = 0;
            }
            
            // Rises by one after every battle and is zeroed after any challenge, win or lose:
            // three plain battles leave it at 3, and a following challenge sets it to 0.
            gameState.profile.challengedelay++;

            // The tutorial test reads the match manager's config, while the challenge and random
            // tests below read the result's own match type.
            if (DataManager.I.matchManager.MatchConfig.MatchType == Battle.MatchType.Tutorial)
            {
                IncreaseBattleNumber();
            }
            
            
            if (latestMatchResults.matchType == MatchType.Challenge)
            {
                if (latestMatchResults.playerWon)
                {
                    DataManager.I.matchManager.CompleteChallenge();
                }

                gameState.profile.challengedelay = 0;
            }
            
            if (latestMatchResults.matchType == MatchType.Random)
            {
                gameState.profile.ResetEnemyTeam();
            }

            // A random match clears the enemy team just above, so this check always generates a
            // new one in that case, and it also fills in a team for any other match that left
            // none.
            if (!gameState.profile.HasGeneratedTeam())
            {
                gameState.profile.GenerateNewRandomEnemyTeam();
            }
            
            // Runs before the shard gain is added below, so it sees the shard count from before
            // this match.
            DataManager.I.UpdateScore();
            
            gameState.profile.shards += latestMatchResults.shardsGain;

            foreach (var playerTeamUnit in DataManager.I.teamManager.PlayerTeam.Units)
            {
                var unit = gameState.units.First(x => x.key == playerTeamUnit.Item.GetServerCode());
                // Levels are copied with LevelIgnoreTutorial, so tutorial level changes are not
                // what gets stored.
                unit.Level = playerTeamUnit.LevelIgnoreTutorial;
                unit.Experience = playerTeamUnit.Experience;
            }
            
            // The arrays have exactly three slots: a team of more than three units throws
            // IndexOutOfRangeException, and a smaller team leaves null codes and zero levels in
            // the unused slots.
            string[] enemyUnits = new string[3];
            int[] enemyLevels = new int[3];
            for (int i = 0; i < DataManager.I.matchManager.EnemyTeam.Units.Count(); i++)
            {
                var unit = DataManager.I.matchManager.EnemyTeam.GetUnitDataAtSlot(i);
                enemyUnits[i] = DataManager.I.collectionManager.GetItem(unit.ItemKey).GetServerCode();
                enemyLevels[i] = unit.Level;
            }
            string[] playerUnits = new string[3];
            int[] playerLevels = new int[3];
            for (int i = 0; i < DataManager.I.teamManager.PlayerTeam.Units.Count(); i++)
            {
                var unit = DataManager.I.teamManager.PlayerTeam.GetUnitDataAtSlot(i);
                playerUnits[i] = DataManager.I.collectionManager.GetItem(unit.ItemKey).GetServerCode();
                playerLevels[i] = unit.Level;
            }

            // Challenges report "challenge"; any other match reports its Difficulty enum name in
            // lower case.
            string difficulty = DataManager.I.matchManager.MatchConfig.MatchType == MatchType.Challenge ? "challenge" : DataManager.I.matchManager.MatchConfig.Difficulty.ToString().ToLower();

            var battleStats = new AnalyticsBattleStats
            {
                duration = latestMatchResults.duration,
                team = playerUnits,
                enemyteam = enemyUnits,
                win = latestMatchResults.playerWon,
                difficulty = difficulty,
                enemylevels = enemyLevels,
                playerlevels = playerLevels
                
            };

            // With this switch on, the local state is updated but nothing is sent to the server.
            if (ConfigManager.AppConfig.ForceSkipGameUpdate)
                yield break;
            
            // Each pass sends the update behind a loading screen and closes that screen before
            // looking at the result.
            bool isReadyToAdvance = false;
            while (!isReadyToAdvance)
            {
                ResponseWrapper<GameUpdateResponseData> response = new ResponseWrapper<GameUpdateResponseData>();
                MonoSingleton<UI.UIManager>.I.ShowMenu(UI.UIMenuType.Loading, false);
                yield return DataManager.I.profileManager.GameUpdateCO(battleStats, response);
                MonoSingleton<UI.UIManager>.I.CloseLatestModal(false);

                if (response.Error())
                {
                    // The first callback leaves the flag false so the loop retries, and the second
                    // sets it true so the loop ends and the player goes on without the server
                    // update.
                    MonoSingleton<UI.UISession>.I.ShowErrorConfirmation(UI.VisibleErrorType.NoOnlineRewards,
                        () => { isReadyToAdvance = false; }, () =>
                        {
                            isReadyToAdvance = true;
                        });
                    // Polls once per frame so the flag is only read after the player has closed
                    // the dialog.
                    while (MonoSingleton<UI.UISession>.I.ConfirmationIsOpen)
                    {
                        yield return null;
                    }

                    
                    // Before a retry the loading screen is shown again and the loop waits one
                    // second before sending the next request.
                    if (!isReadyToAdvance)
                    {
                        MonoSingleton<UI.UIManager>.I.ShowMenu(UI.UIMenuType.Loading, false);
                        yield return new WaitForSeconds(1f);
                    }
                }
                else
                {
                    isReadyToAdvance = true;
                }
            }
        }

        /// <summary>
        /// Sends the current local game state, the AuthKey and the battle statistics. On success
        /// the server's game state replaces the local one and its config is checked.
        /// </summary>
        public IEnumerator GameUpdateCO(AnalyticsBattleStats battleStats, ResponseWrapper<GameUpdateResponseData> response = null)
        {
            var data = new GameUpdateInputData
            {
                gamestatus = DataManager.I.GetGameState(),
                k = DataManager.I.profileManager.AuthKey,
                battlestats = battleStats
            };

            if (response == null)
                response = new ResponseWrapper<GameUpdateResponseData>();
            
            yield return GameUpdateCO(data, response);

            if (response.Success())
            {
                GameState = response.content.gamestatus;
                yield return HandleLoginConfig(response.content.config);
                DataManager.I.RefreshProfile();
            }

            // A server-sync error, or the forcing switch, kicks the player back to the logo screen
            // without a logout and skips the key-error check. Any other error still goes through
            // that check.
            if (MonoSingleton<ConfigManager>.I.appConfig.ForceServerSyncError ||
                response.VisibleErrorType == UI.VisibleErrorType.ServerSync)
            {
                yield return KickUserCO(false, response.ErrorCode);
                yield break;
            }
            
            yield return CheckForKeyErrorCO(response);
        }
        
        /// <summary>
        /// Sends the request only; it changes no local state and runs no error handling, which the
        /// overload above adds.
        /// </summary>
        public IEnumerator GameUpdateCO(GameUpdateInputData data, ResponseWrapper<GameUpdateResponseData> response = null)
        {
            if (response == null)
                response = new ResponseWrapper<GameUpdateResponseData>();
            
            yield return AuthRequestCO("gameupdate", data, response);
        }

        /// <summary>
        /// The list of new contents is left in the response for the caller; nothing is applied here
        /// apart from the key-error check.
        /// </summary>
        public IEnumerator NewContentCO(ResponseWrapper<NewContentResponseData> response = null)
        {
            var data = new NewContentInputData();
            data.k = AuthKey;
            if (response == null)
                response = new ResponseWrapper<NewContentResponseData>();
            
            yield return AuthRequestCO("gamestatus/newcontent", data, response);
            
            yield return CheckForKeyErrorCO(response);
        }

        /// <summary>
        /// Always replaces data.k with the current AuthKey before sending.
        /// </summary>
        public IEnumerator AnalyticsBattleCO(AnalyticsBattleInputData data, ResponseWrapper<AnalyticsBattleResponseData> response = null)
        {
            data.k = AuthKey;
            if (response == null)
                response = new ResponseWrapper<AnalyticsBattleResponseData>();
            
            yield return AuthRequestCO("analytics/battle", data, response);
            
            yield return CheckForKeyErrorCO(response);
        }

        /// <summary>
        /// Asks only for the sheets whose flag is set, in a fixed order. For example, appconfig and
        /// challenge flagged gives contenttype ["appconfig", "challenge"], and no flags gives an
        /// empty array.
        /// </summary>
        public IEnumerator ConfigurationCO(ConfigurationVersioning versioningRequest, ResponseWrapper<ConfigurationResponseData> response = null)
        {
            var contentType = new List<string>();
            if (versioningRequest.appconfig)
                contentType.Add("appconfig");
            if (versioningRequest.battlestats)
                contentType.Add("battlestats");            
            if (versioningRequest.challenge)
                contentType.Add("challenge");            
            if (versioningRequest.collection)
                contentType.Add("collection");            
            if (versioningRequest.viewdata)
                contentType.Add("viewdata");
            
            var data = new ConfigurationInputData
            {
                contenttype = contentType.ToArray()
            };

            if (response == null)
                response = new ResponseWrapper<ConfigurationResponseData>();
            
            yield return AuthRequestCO("configuration", data, response);

            if (response.Success())
            {
                // A field that comes back as the empty string leaves that sheet unchanged.
                if (response.content.appconfig != string.Empty)
                {
                    Debug.Log("Obtained new APPCONFIG: " + response.content.appconfig);
                    MonoSingleton<RenraVio.SheetDataManager>.I.LoadFromDump(MonoSingleton<RenraVio.SheetDataManager>.I.AppConfigSheet, response.content.appconfig);
                }

                if (response.content.battlestats != string.Empty)
                {
                    Debug.Log("Obtained new BATTLESTATS: " + response.content.battlestats);
                    MonoSingleton<RenraVio.SheetDataManager>.I.LoadFromDump(MonoSingleton<RenraVio.SheetDataManager>.I.BattleDataSheet, response.content.battlestats);
                }

                if (response.content.challenge != string.Empty)
                {
                    Debug.Log("Obtained new CHALLENGE: " + response.content.challenge);
                    MonoSingleton<RenraVio.SheetDataManager>.I.LoadFromDump(MonoSingleton<RenraVio.SheetDataManager>.I.ChallengeSheet, response.content.challenge);
                }

                if (response.content.collection != string.Empty)
                {
                    Debug.Log("Obtained new COLLECTION: " + response.content.collection);
                    MonoSingleton<RenraVio.SheetDataManager>.I.LoadFromDump(MonoSingleton<RenraVio.SheetDataManager>.I.CollectionSheet, response.content.collection);
                }

                if (response.content.viewdata != string.Empty)
                {
                    Debug.Log("Obtained new VIEWDATA: " + response.content.viewdata);
                    MonoSingleton<RenraVio.SheetDataManager>.I.LoadFromDump(MonoSingleton<RenraVio.SheetDataManager>.I.ViewDataSheet, response.content.viewdata);
                }
                // Saves once, after all changed sheets have been loaded.
                MonoSingleton<RenraVio.SheetDataManager>.I.SaveLocal();

                // After new config has been saved, the player is always sent back to the logo
                // screen and the game data is cleared, but the player stays logged in.
                yield return KickUserCO(false, "O05");
            }
        }

        /// <summary>
        /// Shows the server error to the player when the check fails; a success does nothing more.
        /// </summary>
        public IEnumerator CheckWithErrorCO(ResponseWrapper<CheckResponseData> response)
        {
            yield return CheckCO(new CheckInputData(), response);
            if (response.Error())
            {
                MonoSingleton<UI.UISession>.I.ShowError(response.VisibleErrorType, response.ErrorCode);
            }
        }
        public IEnumerator CheckCO(CheckInputData data, ResponseWrapper<CheckResponseData> response = null)
        {
            if (response == null)
                response = new ResponseWrapper<CheckResponseData>();
            yield return AuthRequestCO("check", data, response);
        }
        /// <summary>
        /// Sends the app version from the local config and leaves the reply in the caller's
        /// wrapper.
        /// </summary>
        public IEnumerator VersionCO(ResponseWrapper<VersionResponseData> response)
        {
            var data = new VersionInputData
            {
                v = MonoSingleton<ConfigManager>.I.appConfig.appVersion
            };
            
            yield return AuthRequestCO("version", data, response);
        }

        /// <summary>
        /// CheckAutoLoginCO sends DeviceID here to learn which user last logged in on this device.
        /// </summary>
        public IEnumerator LastUserCO(LastUserInputData data, ResponseWrapper<LastUserResponseData> response = null)
        {
            if (response == null)
                response = new ResponseWrapper<LastUserResponseData>();

            yield return AuthRequestCO("lastuser", data, response);
        }

        public IEnumerator TutorialFinishCO(TutorialFinishInputData data, ResponseWrapper<TutorialFinishResponseData> response = null)
        {
            if (response == null)
                response = new ResponseWrapper<TutorialFinishResponseData>();

            yield return AuthRequestCO("gameupdate/tutorial", data, response);
        }

        /// <summary>
        /// Does nothing unless the response reports a key error; in that case the player is logged
        /// out and kicked.
        /// </summary>
        private IEnumerator CheckForKeyErrorCO<T>(ResponseWrapper<T> response)
        {
            if (response.HasKeyError())
            {
                yield return KickUserCO(true, response.ErrorCode);
            }
        }

        /// <summary>
        /// Closes the loading modal first so the error is not hidden behind it, then waits each
        /// frame until the player dismisses the error. The logout, when asked for, happens before
        /// the logo screen opens and the game data is cleared.
        /// </summary>
        private IEnumerator KickUserCO(bool withLogout, string errorCode)
        {
            if (MonoSingleton<UI.UIManager>.I.IsModalOpen(UI.UIMenuType.Loading))
                MonoSingleton<UI.UIManager>.I.CloseLatestModal(false);
            MonoSingleton<UI.UISession>.I.ShowError(UI.VisibleErrorType.ServerSync, errorCode);
            while (MonoSingleton<UI.UISession>.I.FeedbackIsOpen)
                yield return null;

            if (withLogout)
            {
                Logout();
            }

            MonoSingleton<UI.UIManager>.I.ShowMenu(UI.UIMenuType.LogoScreen, true);
            MonoSingleton<GameManager>.I.ClearData();
        }

        /// <summary>
        /// Single path for every request. With fakeLogin on it returns before anything is sent, so
        /// the response wrapper is left exactly as the caller passed it.
        /// </summary>
        private IEnumerator AuthRequestCO<T, O>(string request, T data, ResponseWrapper<O> response)
            where T : InputData
        {
            IsOnline = true;

            if (MonoSingleton<ConfigManager>.I.appConfig.fakeLogin)
            {
                if(verbose) Debug.Log("Profile: authentication is disabled in Config.");
                
                yield break;
            }
            if (verbose) Debug.Log($"Profile: {request}");

            var remote = true;

            // The remote flag is always true here.
            yield return Singleton<DataManager>.I.LoadResponse(request, data, response, remote);
            
            // Errors are logged only when verbose login is on; the error code is printed when
            // errorData is present.
            if (verbose)
            {
                if (!response.Error())
                {
                    Debug.Log($"Success {request}");
                }
                else
                {
                    if(response.errorData != null)
                        Debug.LogWarning($"Failed {request} : {response.status} error code: {response.errorData.errcode}");
                    else
                        Debug.LogWarning($"Failed {request} : {response.status} error data: {response.errorData}");
                }
            }

            if (response.Error())
            {
                IsOnline = false;
            }
        }
        
        /// <summary>
        /// Clears IsLogged first, so after this coroutine it is true only if the stored-key login
        /// just succeeded.
        /// </summary>
        public IEnumerator CheckAutoLoginCO()
        {

            IsLogged = false;
            // Auto-login needs both the config switch and a stored key; otherwise the device's
            // last user name is fetched so the login screen can offer it.
            var shouldTryAutoLogin = MonoSingleton<ConfigManager>.I.appConfig.tryAutoLogin && !string.IsNullOrEmpty(AuthKey);
            if (shouldTryAutoLogin)
            {
                if(verbose) Debug.Log("Login - trying to login with stored key");
                var input = new ProfileManager.LoginByKeyInputData
                {
                    k = AuthKey
                };
                yield return LoginByKeyCO(input);
                if (IsLogged)
                {
                    if(verbose) Debug.Log($"Login - successful login by key\n Is guest? {IsGuest}");
                }
            }
            else
            {
                if(verbose) Debug.Log("Login - cannot auto-login, no AuthKey found.");

                if(verbose) Debug.Log("Login - retrieving last user");
                
                var input = new ProfileManager.LastUserInputData
                {
                    i = DeviceID
                };
                
                var response = new ResponseWrapper<LastUserResponseData>();

                yield return LastUserCO(input, response);
                // On failure the stored LastUser is left unchanged.
                if (response.Success())
                {
                    LastUser = response.content.user;
                    if(verbose) Debug.Log($"This device has as last user: {LastUser}");
                }
            }
        }

        /// <summary>
        /// Holds the config from the most recent successful login or status call, including calls
        /// whose sheets matched.
        /// </summary>
        public LoginConfig LatestLoginConfig { get; private set; }
        
        /// <summary>
        /// Stores the config, then marks each sheet whose server version differs from the value in
        /// the local app config sheet. For example, a new collection_version flags only collection,
        /// which leads to a request for ["collection"].
        /// </summary>
        private IEnumerator HandleLoginConfig(LoginConfig loginConfig)
        {
            Debug.LogWarning("Received login config: " + loginConfig);
            LatestLoginConfig = loginConfig;
            Debug.Log(
                "Current version values: \n" +
                " version_appconfig: " + GetConfigParameter("version_appconfig") + "\n" +
                " version_battlestats: " + GetConfigParameter("version_battlestats") + "\n" +
                " version_challenge: " + GetConfigParameter("version_challenge") + "\n" +
                " version_collection: " + GetConfigParameter("version_collection") + "\n" +
                " version_viewdata: " + GetConfigParameter("version_viewdata")
            );
            
            var versioning = new ConfigurationVersioning
            {
                appconfig = loginConfig.appconfig_version != GetConfigParameter("version_appconfig"),
                battlestats = loginConfig.battlestats_version != GetConfigParameter("version_battlestats"),
                challenge = loginConfig.challenge_version != GetConfigParameter("version_challenge"),
                collection = loginConfig.collection_version != GetConfigParameter("version_collection"),
                viewdata = loginConfig.viewdata_version != GetConfigParameter("version_viewdata"),
            };

            // With server config turned off, the config is still stored but no sheets are fetched.
            if (MonoSingleton<ConfigManager>.I.appConfig.retrieveConfigFromServer == false)
                yield break;

            // ForceConfigMismatch runs ConfigurationCO even when nothing differs, which then sends
            // an empty content list and still kicks the player to the logo screen on success.
            if (ConfigManager.AppConfig.ForceConfigMismatch || versioning.appconfig || versioning.battlestats || versioning.challenge ||
                versioning.collection || versioning.viewdata
            )
            {
                Debug.LogWarning("VERSION MISMATCH! MUST UPDATE DUMPS!");
                yield return ConfigurationCO(versioning);
            }
        }

        /// <summary>
        /// Looks up the row whose "parameter" column equals the key in the app config sheet and
        /// returns its "value" column.
        /// </summary>
        public string GetConfigParameter(string key)
        {
            var appSheet = MonoSingleton<RenraVio.SheetDataManager>.I.AppConfigSheet;
            return appSheet.GetValue(appSheet.RowIndexWithValue("parameter", key), "value");
        }
        
        /// <summary>
        /// Base for every request body; AuthRequestCO accepts only types derived from it.
        /// </summary>
        [Serializable]
        public class InputData
        {
            /// <summary>
            /// The base accepts any input, and subclasses override it to reject bad values.
            /// </summary>
            public virtual bool PreValidateInput()
            {
                return true;
            }
        }

        [Serializable]
        public class LoginByKeyInputData : InputData
        {
            public string k;

            public override bool PreValidateInput()
            {
                return true;
            }
        }

        /// <summary>
        /// Carries no key, so LoginByKeyCO keeps the stored AuthKey.
        /// </summary>
        public class LoginByKeyResponseData
        {
            public GameState gamestatus;
            public LoginConfig config;
        }

        [Serializable]
        public class LoginInputData : InputData
        {
            public string u;
            public string p;
            public string i;

            /// <summary>
            /// Rejects a null u or one outside 3 to 20 characters, and a null p or one outside 6 to
            /// 20. For example, u "ab" fails, and u "abc" with a six-character p passes; i is not
            /// checked.
            /// </summary>
            public override bool PreValidateInput()
            {
                if (u == null || u.Length < 3 || u.Length > 20)
                    return false;
                
                if (p == null || p.Length < 6 || p.Length > 20)
                    return false;
                
                return true;
            }
        }

        public class LoginResponseData
        {
            public string key;
            public GameState gamestatus;
            public LoginConfig config;
        }

        /// <summary>
        /// Inherits the same u and p length rules; ua and pa are filled by RegisterCO and
        /// LightRegisterCO.
        /// </summary>
        [Serializable]
        public class RegisterInputData : LoginInputData
        {
            public string ua;
            public string pa;
        }

        /// <summary>
        /// Has no game state, so RegisterCO keeps the local one.
        /// </summary>
        public class RegisterResponseData
        {
            public string key;
            public LoginConfig config;
        }

        [Serializable]
        public class LightRegisterGetInputData : InputData
        {
            public string i;
            public override bool PreValidateInput()
            {
                return true;
            }
        }

        public class LightRegisterGetResponseData
        {
            public string key;
            public GameState gamestatus;
            public LoginConfig config;
        }

        [Serializable]
        public class LightRegisterInputData : InputData
        {
            public string i;
            public string ua;
            public string pa;

            public override bool PreValidateInput()
            {
                return true;
            }
        }

        /// <summary>
        /// The first entry of users becomes LastUser in LightRegisterCO.
        /// </summary>
        public class LightRegisterResponseData
        {
            public string key;
            public string[] users;
            public LoginConfig config;
        }

        [Serializable]
        public class GameStatusInputData : InputData
        {
            public string k;
        }

        public class GameStatusResponseData
        {
            public GameState gamestatus;
            public LoginConfig config;

            /// <summary>
            /// Throws a NullReferenceException if gamestatus is null.
            /// </summary>
            public override string ToString()
            {
                return gamestatus.ToString();
            }
        }

        /// <summary>
        /// GameUpdateCO fills this from the current local game state and AuthKey.
        /// </summary>
        [Serializable]
        public class GameUpdateInputData : InputData
        {
            public string k;
            public GameState gamestatus;
            public AnalyticsBattleStats battlestats;
        }

        public class GameUpdateResponseData
        {
            public GameState gamestatus;
            public LoginConfig config;
        }

        [Serializable]
        public class NewContentInputData : InputData
        {
            public string k;
        }

        public class NewContentResponseData
        {
            public string[] contents;
        }

        /// <summary>
        /// The two team arrays and the two level arrays each get three slots, filled by slot index
        /// from the player and enemy teams.
        /// </summary>
        [Serializable]
        public class AnalyticsBattleStats
        {
            public string[] team;
            public string[] enemyteam;
            public int duration;
            public bool win;
            public string difficulty;
            public int[] enemylevels;
            public int[] playerlevels;

        }

        [Serializable]
        public class AnalyticsBattleInputData : InputData
        {
            public string k;
            public AnalyticsBattleStats battlestats;
        }

        public class AnalyticsBattleResponseData
        {
        }

        [Serializable]
        public class ConfigurationInputData : InputData
        {
            public string[] contenttype;
        }

        /// <summary>
        /// Each field holds a dump for one sheet, loaded into the matching SheetDataManager sheet;
        /// an empty string means that sheet was not sent.
        /// </summary>
        public class ConfigurationResponseData
        {
            public string appconfig;
            public string battlestats;
            public string challenge;
            public string collection;
            public string viewdata;
        }

        /// <summary>
        /// A true field means the server version of that sheet differs from the local one and it
        /// should be downloaded.
        /// </summary>
        [Serializable]
        public class ConfigurationVersioning
        {
            public bool appconfig;
            public bool battlestats;
            public bool challenge;
            public bool collection;
            public bool viewdata;
        }

        /// <summary>
        /// Empty body; a check request carries no fields.
        /// </summary>
        [Serializable]
        public class CheckInputData : InputData
        {

        }
        
        
        public class CheckResponseData
        {

        }

        [Serializable]
        public class VersionInputData : InputData
        {
            public string v;
        }

        public class VersionResponseData
        {
        }

        [Serializable]
        public class LastUserInputData : InputData
        {
            public string i;
        }

        /// <summary>
        /// Copied into LastUser by CheckAutoLoginCO when the request succeeds.
        /// </summary>
        public class LastUserResponseData
        {
            public string user;
        }

        [Serializable]
        public class TutorialFinishInputData : InputData
        {
            public string k;
        }

        /// <summary>
        /// Empty, so callers can only tell success from failure through the wrapper.
        /// </summary>
        public class TutorialFinishResponseData
        {

        }
    }
}

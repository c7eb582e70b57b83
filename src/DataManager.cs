/*
 * Central data hub that owns the per-domain managers and runs startup loading as a coroutine.
 * InitialiseDataCO can wipe saved data, then loads the persistent file, loads sheet data, applies
 * live config and logs in. It then ensures a game state exists, refreshes the profile, loads the
 * collection, and initialises units, teams and the tutorial. LoadingProgression rises from 0 to
 * 0.8 along the way. The LoadResponse overloads all funnel into one method that either fills a
 * ResponseWrapper from the remote loader or reads a local resource. RefreshProfile re-derives
 * score, unlocks and unit and team data from the game state, then saves.
 */
using System;
using System.Collections;
using System.Linq;
using box;
using RenraVio.Battle;
using SmartLocalization.Examples;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using box.GameData;
using RenraVio.UI;
using Newtonsoft.Json;

namespace RenraVio
{
	public class DataManager : Singleton<DataManager>
	{
		/// <summary>
		/// Shape of the error body of a failed remote request, parsed with JsonUtility.
		/// </summary>
		[Serializable]
		public class ErrorData
		{
			public string errcode;
			public string[] args;
		}

		private SheetDataManager sheetDataManager;

		public Action onProfileRefresh;

		public ProfileManager profileManager = new ProfileManager();

		// OTHER MANAGERS
		private LocalDataLoader localDataLoader = new LocalDataLoader();

		private RemoteDataLoader remoteDataLoader = new RemoteDataLoader();
		public CollectionManager collectionManager = new CollectionManager();
		public UnlockManager unlockManager = new UnlockManager();
		public TeamManager teamManager = new TeamManager();
		public UnitManager unitManager = new UnitManager();
		public MatchManager matchManager = new MatchManager();

		public bool verbose
		{
			get { return MonoSingleton<ConfigManager>.I.appConfig.verboseData; }
		}

		private GameState gameState // shortcut
		{
			get
			{
				return profileManager.GameState;
			}
		}

		private TempGameState tempGameState // shortcut
		{
			get
			{
				return profileManager.TempGameState;
			}
		}

		public GameState GetGameState()
		{
			return gameState;
		}

		public TempGameState GetTempGameState()
		{
			return tempGameState;
		}

		public float LoadingProgression { get; private set; }

		/// <summary>
		/// Resets only the progress value; no loaded data or manager is touched.
		/// </summary>
		public void ClearData()
		{
			LoadingProgression = 0;
		}

		public IEnumerator InitialiseDataCO()
		{
			// Deletion runs before LoadPersistentData, so the reload that follows reads an empty
			// store.
			if (MonoSingleton<ConfigManager>.I.appConfig.resetDataAtStartup)
			{
				if (verbose) Debug.Log("Data: RESET ALL LOCAL DATA");
				DeletePersistentData();
			}
			LoadingProgression = 0f;

			if (verbose) Debug.Log("Data: Retrieving game state...");
			LoadPersistentData();
			LoadingProgression = 0.2f;

			if (MonoSingleton<ConfigManager>.I.appConfig.useGoogleSheets)
			{
				if (verbose) Debug.Log("Data: Loading sheet data...");
				sheetDataManager = FindObjectOfType<SheetDataManager>();
				yield return sheetDataManager.InitialiseDataCO();
			}

			// Must follow the sheet load above because it reads the app config sheet. A missing or
			// unparsable key throws here and stops this coroutine.
			MonoSingleton<ConfigManager>.I.OverrideConfigWithLiveData();

			// LOGIN MANAGEMENT
			if (MonoSingleton<ConfigManager>.I.appConfig.fakeLogin)
			{
				profileManager.FakeLogin();
			}
			else
			{
				yield return profileManager.CheckAutoLoginCO();
			}
			LoadingProgression = 0.5f;
			if (verbose) Debug.Log(profileManager.IsLogged ? "Data: We are logged in." : "Data: We could not log in.");

			// A null game state would make RefreshProfile return early, so a fresh initial state
			// is generated first.
			if (profileManager.GameState == null)
			{
				Debug.LogError("Game state null - creating a new one");
				profileManager.RegenerateInitialGameState();
			}
			if (verbose) Debug.Log("Loaded game state: " + gameState);

			if (verbose) Debug.Log("Data: Refreshing profile and loading unlocked keys...");
			// On this first call the collection is still empty and unitManager is not initialised.
			// The call therefore only updates score and unlocks, then saves and notifies
			// listeners.
			RefreshProfile();
			LoadingProgression = 0.7f;

			if (verbose) Debug.Log("Data: Generating collection data...");
			yield return collectionManager.Load();
			LoadingProgression = 0.8f;

			if (verbose)
			{
				Debug.Log("Data: initialisation complete.");
				collectionManager.PrintCollection();
			}

			// unitManager is initialised before teamManager, the same order RefreshProfile uses
			// when it refreshes them.
			if (verbose) Debug.Log("Data: Initialising combat data...");
			// Instantiate player team
			unitManager.Initialise();
			teamManager.Initialise();

			if (verbose) Debug.Log("Data: Combat initialisation complete.");

			MonoSingleton<TutorialController>.I.Setup();
		}

		public IEnumerator LoadResponse<I, T>(string request, I data, ResponseWrapper<T> response, bool remote) where I : ProfileManager.InputData
		{
			// A failed pre-validation sets offline error O03 and returns without serialising or
			// sending anything.
			if (!data.PreValidateInput())
			{
				if (verbose) Debug.LogWarning("Data pre-validation failed");
				response.SetOfflineError("O03");
				yield break;
			}
			// JsonUtility serialises only the input's public and [SerializeField] fields.
			string jsonData = JsonUtility.ToJson(data);
			yield return LoadResponse(request, jsonData, response, remote);
		}

		public IEnumerator LoadResponse<T>(string request, ResponseWrapper<T> response, bool remote)
		{
			yield return LoadResponse(request, string.Empty, response, remote);
		}

		public IEnumerator LoadResponse<T>(string request, string input, ResponseWrapper<T> response, bool remote)
		{
			// When remote is false, input is ignored and the local resource named by request is
			// read with status 200.
			if (remote)
			{
				// forceOffline affects only remote requests and reports error O01.
				if (MonoSingleton<ConfigManager>.I.appConfig.forceOffline)
				{
					if (verbose) Debug.Log("Forced offline. Cannot perform request " + request);
					response.SetOfflineError("O01");
					yield break;
				}

				// Issue remote request and get response
				RemoteDataLoader.Response remoteResponse = new RemoteDataLoader.Response();
				yield return remoteDataLoader.Request(request, input, remoteResponse);
				response.status = remoteResponse.status;
				try
				{
					// Error() depends on the status copied just above, so the status must be
					// assigned first.
					if (response.Error())
					{
						// An error that has a body is parsed as ErrorData; an error with an empty
						// body becomes offline error O02.
						if (!string.IsNullOrEmpty(remoteResponse.data))
						{
							response.errorData = JsonUtility.FromJson<ErrorData>(remoteResponse.data);
						}
						else
						{
							response.SetOfflineError("O02");
						}
					}
					else
					{
						// An empty success body leaves content as default(T) instead of parsing
						// it.
						response.content = string.IsNullOrEmpty(remoteResponse.data) ? default(T) : JsonUtility.FromJson<T>(remoteResponse.data);
					}
				}
				catch (System.Exception e)
				{
					// Any parse failure becomes offline error O06, so callers get an error
					// response rather than an exception ending their coroutine.
					Debug.LogError("----------- FOUND EXCEPTION \n" + e + "\nResponse data: \n" + remoteResponse.data);
					response.SetOfflineError("O06");
				}
			}

			else
			{
				// Load resource data from disk
				response.status = 200;
				response.content = localDataLoader.LoadResourceData<T>(request);
			}
			Debug.Log("Response content: " + response.content);
		}
		//
		//  =========================================== Saving and Loading Logic ===================================
		//

		// Application persistent data
		public void LoadPersistentData()
		{
			profileManager.PersistentData = LoadPersistentData<PersistentData>("persistentData");
		}

		public void SavePersistentData()
		{
			SavePersistentData("persistentData", profileManager.PersistentData);
		}

		// Reset persistent data
		private void DeletePersistentData()
		{
			// Clears every PlayerPrefs entry as well as the persistentData file.
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
			DeletePersistentData("persistentData");
		}

		// Save JSON data in the game file
		public void SavePersistentData<T>(string key, T data, bool toResources = false)
		{
			localDataLoader.SavePersistentData(key, data, toResources, logging:true);
		}

		// Load game JSON data
		public T LoadPersistentData<T>(string key, bool fromResources = false)
		{
			return localDataLoader.LoadPersistentData<T>(key, fromResources, logging:true);
		}

		// Delete game file
		public void DeletePersistentData(string key)
		{
			localDataLoader.DeletePersistentData(key);
		}

		//
		//  ========================================= End Saving and Loading Logic ================================
		//

		// Refresh local data after a remote request containg profile
		public void RefreshProfile()
		{
			// Without a game state nothing is refreshed, saved or announced.
			if (profileManager.GameState == null)
			{
				return;
			}
			UpdateScore();
		
			unlockManager.RefreshUnlocks(profileManager.GameState.Keys);
			collectionManager.ResetNewState();
			
			// Unit and team data refresh only after unitManager has been initialised, so the
			// startup call skips this block.
			if (unitManager.initialised)
			{
				unitManager.RefreshPlayerUnitDatas();
				teamManager.RefreshTeam();
			}
			
			SavePersistentData();
			// Listeners run after the save, so they see the refreshed and stored state.
			if (onProfileRefresh != null) onProfileRefresh();
		}

		// ============================================ PREVIOUS SCORE ==========================================

		public int PreviousScore {get; private set;}

		/// <summary>
		/// Keeps a copy of the current score. UpdateScore later overwrites profile.score, while
		/// PreviousScore stays as it is until the next call.
		/// </summary>
		public void SavePreviousScore()
		{
			PreviousScore = gameState.profile.score;
		}

		public void UpdateScore()
		{
			gameState.profile.score = BattleFormulas.ComputeCurrentScore();
		}
	}
}

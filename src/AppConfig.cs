/*
 * A Unity asset, created from the editor's asset menu, that holds application-wide switches for
 * versioning, live data, localization, save data, challenges, authentication, tutorial, debug and
 * server settings. Other code reads these fields through ConfigManager. At startup
 * OverrideConfigWithLiveData overwrites the four challenge scheduling fields in place with values
 * from the config sheet.
 */
using UnityEngine;

namespace RenraVio
{
	[CreateAssetMenu]
	public class AppConfig : ScriptableObject
	{
		[Header("Versioning")]
		public string appVersion;
		public bool useVersioning;

		[Header("Live Data")]
		public bool editorForceLoadFromGDrive;
		public bool retrieveConfigFromServer;
		public bool ForceConfigMismatch;

		[Header("Localization")]
		public string defaultLanguage;
		public bool forceDefaultLanguage;

		/// <summary>
		/// When set, InitialiseDataCO wipes PlayerPrefs and the persistentData file before loading
		/// anything.
		/// </summary>
		[Header("Save Data")]
		public bool resetDataAtStartup;

		[Header("Game")]
		public int teamSize;
		public string trainingUnitKey;

		/// <summary>
		/// nChallengesBeforeRepeat and challengeAppearsAboveLevel are replaced at startup by config
		/// sheet values.
		/// </summary>
		[Header("Challenge")]
		public int nChallengesBeforeRepeat;

		public bool forceChallengeAlways;
		public bool forceChallengeNumber;
		public int forcedChallengeNumber;

		public int challengeAppearsAboveLevel;
		/// <summary>
		/// battlesBeforeChallengeMin and battlesBeforeChallengeMax are also replaced by config
		/// sheet values at startup.
		/// </summary>
		public int battlesBeforeChallengeMin;
		public int battlesBeforeChallengeMax;

		[Header("Shards")]
		public bool skipServerShardsCheck;

		[Header("Authentication")]
		public bool tryAutoLogin;

		public bool autoRegister;
		/// <summary>
		/// Makes every remote LoadResponse fail with offline error O01 before any request is sent.
		/// </summary>
		public bool forceOffline;
		public int serverTimeoutSeconds;
		public bool showOnlineStatus = false;
		public bool OfflinePreBattleCheck = false;
		public bool ForceServerSyncError = false;
		public bool ForceSkipGameUpdate = false;

		[Header("Tutorial")]
		public bool disableTutorial;

		public bool forceTutorialOn = false;
		public bool autoStartBattleTutorial = false;

		[Header("Debug")]
		public bool useFakeBattleStats = false;

		public bool useFakeCodes = false;
		/// <summary>
		/// Makes InitialiseDataCO call ProfileManager.FakeLogin instead of the auto-login
		/// coroutine.
		/// </summary>
		public bool fakeLogin = false;
		public bool disableElestarShards = false;
		public bool disableBattle = false;
		public bool disableMatchEnd = false;
		public bool fastDebugMode = false;
		public bool allUnlocked = false;
		public bool forceReskinUnlocked = false;
		public bool forceReskinLocked = false;
		public bool debugAddExp = false;

		[Header("Verbose")]
		public bool verboseLogin;
		/// <summary>
		/// Gates most of DataManager's logging through its verbose property.
		/// </summary>
		public bool verboseData;
		[Header("Server")]
		public ServerTypeSelect serverType;
		public string serverUrl;

		/// <summary>
		/// Returns true unconditionally, so every check of it takes the sheet-loading path.
		/// </summary>
		public bool useGoogleSheets
		{
			get
			{
				return true;
			}
		}
	}
}

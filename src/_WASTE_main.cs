/*
 * Handles content unlocks: the request and response shapes for code and shard unlocks, and
 * UnlockManager, which keeps the set of unlocked keys and redeems codes and shards. Redeems go to
 * the server through DataManager.I.LoadResponse and, on success, replace the profile game state.
 * When fake codes are on, redeems are instead answered from a code-to-unlocks table that is loaded
 * and cached. Lookups check keys carrying a c_ prefix, and the allUnlocked setting makes every
 * lookup succeed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RenraVio.Battle;
using UnityEngine.Analytics;

namespace RenraVio
{
    [System.Serializable]
    public class UnlockInputData : ProfileManager.InputData
    {
        public string code;
        public string k;
    }

	public class UnlockResponseData
	{
		public string[] unlocks;
        public GameState gamestatus;
	}

    [System.Serializable]
    public class UnlockWithShardsInputData : ProfileManager.InputData
    {
        public string code;
        public string k;
	}

    public class UnlockWithShardsResponseData
    {
        public GameState gamestatus;
    }


    public class UnlockManager
	{
		const int CODE_HEADER_LENGTH = 3;
		const int CODE_LENGTH = 16;

        /// <summary>
        /// A set, so unlocking the same key twice keeps one entry.
        /// </summary>
        HashSet<string> unlockedKeys = new HashSet<string>();
        /// <summary>
        /// Maps a code, or a code header, to the keys it unlocks; while null or empty,
        /// LoadCodeMatches fetches it.
        /// </summary>
        Dictionary<string, string[]> codeMatchDict = null;

        bool useFakeCodes { get { return ConfigManager.I.appConfig.useFakeCodes; } }

        public void ResetKeys()
        {
            unlockedKeys.Clear();
		}


        #region PUBLIC INTERFACE
        public void UnlockKeys(string[] unlockKeys)
        {
            foreach (var item in unlockKeys)
            {
                UnlockKey(item);
			}
        }

        public void UnlockKey(string unlockKey)
		{
            unlockedKeys.Add(unlockKey);
		}


        public bool IsUnlocked(CollectionItem collectionItem)
        {
            if (ConfigManager.I.appConfig.allUnlocked)
                return true;
			// Stored keys must carry the c_ prefix, since the lookup adds it to the item's server
			// code.
			return unlockedKeys.Contains("c_" + collectionItem.GetServerCode());
        }

        public bool IsUnlocked(string unlockKey)
		{
			if (ConfigManager.I.appConfig.allUnlocked)
				return true;
			return unlockedKeys.Contains("c_" + unlockKey);
		}

        public IEnumerator TryUnlockWithShardsCO(UnlockWithShardsInputData data)
        {
			// The wrapper stays local, so callers of this overload can't see whether the unlock
			// succeeded.
			var unlockResponseDataWrapper = new ResponseWrapper<UnlockWithShardsResponseData>();
			yield return TryUnlockWithShardsCO(data, unlockResponseDataWrapper);
		}


		public IEnumerator TryUnlockWithShardsCO(UnlockWithShardsInputData data, ResponseWrapper<UnlockWithShardsResponseData> ref_response)
		{
			yield return DataManager.I.LoadResponse("shards", data, ref_response, true);

			if (ref_response.Success())
			{
				Debug.Log("Success TryUnlockWithShards");

				// save as unlocked
                UnlockKey("c_" + data.code);

                // update gamestate
                DataManager.I.profileManager.GameState = ref_response.content.gamestatus;
				// The server game state replaces the local one before RefreshProfile, and the key
				// was saved with the c_ prefix that IsUnlocked looks up.
				DataManager.I.RefreshProfile();
			}
			else
			{
				Debug.LogWarning("Failed TryUnlockWithShards: " + ref_response.status + " error code: " + ref_response.errorData.errcode);
			}
		}







        public IEnumerator TryUnlockCodeCO(UnlockInputData data)
        {
			var unlockResponseDataWrapper = new ResponseWrapper<UnlockResponseData>();
			yield return TryUnlockCodeCO(data, unlockResponseDataWrapper);
		}


		public IEnumerator TryUnlockCodeCO(UnlockInputData data, ResponseWrapper<UnlockResponseData> ref_response)
        {
			// check if code can be valid
            if (!PreValidateCode(data.code))
            {
				Debug.Log("CODE NOT VALID - local");
                // An empty content object is set so callers reading content after the offline
                // error find it non-null.
                ref_response.content = new UnlockResponseData();
                ref_response.SetOfflineError("O04");
                yield break;
            }
            
            // Runs before both branches, so the match table is fetched even when codes go to the
            // server.
            yield return LoadCodeMatches();

            Debug.Log("TryUnlockCode: " + data.code);

            if (useFakeCodes)
            {
                yield return new WaitForSeconds(1);
                FakeLocalCodeMatch(data.code, ref_response);
            }
            else
            {
				yield return DataManager.I.LoadResponse("codes/unlock", data, ref_response, true);
            }

			if (ref_response.Success())
			{
                Debug.Log("Success TryUnlockCode");

				if (useFakeCodes)
                    ref_response.content.unlocks = GetFakeCodeMatches(data.code);

                string[] unlocks = ref_response.content.unlocks;

                UnlockKeys(unlocks);
				if (!useFakeCodes)
				{
					DataManager.I.profileManager.GameState = ref_response.content.gamestatus;
					DataManager.I.RefreshProfile();
				}
			}
			else
			{
				Debug.LogWarning("Failed TryUnlockCode: " + ref_response.status + " error code: " + ref_response.errorData.errcode);
			}
		}


        private bool PreValidateCode(string codeText)
        {
			//check if is null	
			if (string.IsNullOrEmpty(codeText))
            {
                return false;
            }

            // check length
            else if (codeText.Length < CODE_HEADER_LENGTH)
            {
                return false;
            }

			// In fake mode any code of at least three characters passes, leaving the real check to
			// the table lookup.
			if (useFakeCodes)
				return true;

            if (codeText.Length != CODE_LENGTH)
            {
                return false;
            }

            // check header
            var headerTuple = codeText.Substring(0, CODE_HEADER_LENGTH);
            // A real code is exactly 16 characters, its first three letters and the rest letters
            // or digits, so ABC1234567890123 passes and AB12345678901234 fails at the header.
            if (headerTuple.Any(x => !char.IsLetter(x)))
            {
                return false;
            }

            // check contains only digit or letter
            if (codeText.Any(x => !char.IsLetterOrDigit(x)))
            {
                return false;
            }

            return true;
		}

        [System.Serializable]
        class CodeMatchData
        {
            public CodeMatchEntry[] entries;
        }

        [System.Serializable]
        class CodeMatchEntry
        {
            public string code;
            public string[] unlocks;
        }


        private IEnumerator LoadCodeMatches()
        {
            if (codeMatchDict == null || codeMatchDict.Count == 0)
            {
                // Created before the request; a table that came back empty is asked for again on
                // the next call.
                codeMatchDict = new Dictionary<string, string[]>();

                var response = new ResponseWrapper<CodeMatchData>();
                yield return DataManager.I.LoadResponse("codematches", response, false);
                if (response.content == null)
                    yield break;
                // A later entry with the same code overwrites an earlier one.
                foreach (var entry in response.content.entries)
                {
                    codeMatchDict[entry.code] = entry.unlocks;
                }
            }
        }


		void FakeLocalCodeMatch(string codeText, ResponseWrapper<UnlockResponseData> ref_response)
        {
            // 200 marks success; any code absent from the table gets status 1 and the offline
            // error.
            ref_response.status = codeMatchDict.ContainsKey(codeText) ? 200 : 1;
            if (ref_response.status == 200)
            {
                ref_response.content = new UnlockResponseData
                {
                    unlocks = GetFakeCodeMatches(codeText)
				};
            }
            else
            {
                ref_response.SetOfflineError("O04");
            }
		}

        
        public string[] GetFakeCodeMatches(string code)
        {
            if (useFakeCodes)
                return codeMatchDict[code];
            
            var shortCode = code.Substring(0, CODE_HEADER_LENGTH);
			return codeMatchDict[shortCode];
        }

        public void RefreshUnlocks(string[] unlockKeys)
        {
            // Replaces the whole set rather than adding to it.
            ResetKeys();
            UnlockKeys(unlockKeys);
        }
        #endregion
	}
}

/*
 * Decides which kind of match comes next and supplies the data it needs. MatchManager holds the
 * MatchConfig, builds a new match generator for its type on each GenerateCurrentMatch, and keeps
 * the latest result. The challenge section decides when a challenge match is due from a cached
 * battle threshold and the player's top three unit levels, and reads challenge rows from the
 * challenge sheet. The type must be set with SetMatchType before GenerateCurrentMatch, and
 * EnemyTeam is only usable after that call.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace RenraVio.Battle
{
    public class MatchManager
    {
        public MatchConfig MatchConfig = new MatchConfig();

        // the match generator that will be used for the latest generated match, depends on match config
        IMatchGenerator CurrentMatchGenerator;

        MatchResult latestMatchResult;

        /// <summary>
        /// -1 means no threshold has been drawn yet; IsNextMatchChallange draws one and keeps it
        /// until CompleteChallenge sets it back to -1.
        /// </summary>
        int nextBattlesBeforeChallenge = -1;

        #region PUBLIC INTERFACE
        /// <summary>
        /// Replaces the generator on every call, so any team built earlier is dropped.
        /// </summary>
        void PrepareMatchGenerator()
        {
            switch (MatchConfig.MatchType)
            {
                case MatchType.Tutorial:
                    CurrentMatchGenerator = new TutorialMatchGenerator();
                    break;
                case MatchType.Training:
                    CurrentMatchGenerator = new TrainingMatchGenerator();
                    break;
                case MatchType.Random:
                    CurrentMatchGenerator = new RandomMatchGenerator();
                    break;
                case MatchType.Challenge:
                    CurrentMatchGenerator = new ChallengeMatchGenerator();
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public void GenerateCurrentMatch()
        {
            PrepareMatchGenerator();
            CurrentMatchGenerator.GenerateTeam();
        }

        public string MatchTitle { get { return MatchConfig.MatchTitle; } }

        /// <summary>
        /// Unlike RefreshEnemyTeam, this has no null check, so GenerateCurrentMatch must have run
        /// first.
        /// </summary>
        public TeamData EnemyTeam { get { return CurrentMatchGenerator.EnemyTeam; } }

        public void SetDifficulty(MatchDifficulty difficulty)
        {
            DataManager.I.matchManager.MatchConfig.Difficulty = difficulty;
        }


        public void RefreshEnemyTeam()
        {
            if (CurrentMatchGenerator != null) CurrentMatchGenerator.RefreshTeam(MatchConfig.Difficulty);
        }
        #endregion


        public void SetMatchResults(MatchResult matchResult)
        {
            latestMatchResult = matchResult;
        }

        public MatchResult LatestMatchResult { get { return latestMatchResult; } }

        #region CHAL

        public bool IsNextMatchChallange()
        {
            // if true ignore battle delay and level check
            if (ConfigManager.I.appConfig.forceChallengeAlways)
                return true;

            if (nextBattlesBeforeChallenge == -1)
            {
                // Unity's integer Random.Range excludes its max. The draw is then raised to at
                // least one more than the current delay and capped at the max: with min 3, max 6,
                // a draw of 4 and a delay of 2, the threshold is min(max(4, 3), 6) = 4.
                nextBattlesBeforeChallenge = Random.Range(ConfigManager.I.appConfig.battlesBeforeChallengeMin, ConfigManager.I.appConfig.battlesBeforeChallengeMax);
                nextBattlesBeforeChallenge = Mathf.Max(nextBattlesBeforeChallenge, DataManager.I.GetGameState().profile.challengedelay + 1);
                nextBattlesBeforeChallenge = Mathf.Min(nextBattlesBeforeChallenge, ConfigManager.I.appConfig.battlesBeforeChallengeMax);
            }

            // Below the threshold no challenge is offered, whatever the unit levels.
            if (DataManager.I.GetGameState().profile.challengedelay < nextBattlesBeforeChallenge)
            {
                return false;
            }


            var unitDatas = DataManager.I.unitManager.UnitDatas;
            var maxLevelUnits = new List<UnitData>();
            // Picks the three highest-level units one at a time, each pick excluding those already
            // chosen; levels 10, 8, 7 and 2 give 10, 8 and 7 and an average of 25 / 3 ≈ 8.33.
            maxLevelUnits.Add(unitDatas.MaxBy(x => x.Level));
            maxLevelUnits.Add(unitDatas.Where(x => !maxLevelUnits.Contains(x)).MaxBy(x => x.Level));
            maxLevelUnits.Add(unitDatas.Where(x => !maxLevelUnits.Contains(x)).MaxBy(x => x.Level));

            var avgLevel = maxLevelUnits.Sum(x => x.Level) / 3f;
            Debug.Log("Avg best units: " + avgLevel);
            Debug.Log("Next challenge number: " + NextChallengeNumber);
            Debug.Log("Next challenge level: " + NextChallengeLevel);

            // The challenge appears once the average reaches its level plus the configured offset,
            // clamped to 1..maxLevel: a level 7 challenge with offset 2 needs 9, so an average of
            // 8.33 still returns false.
            var fixedChalLevel = NextChallengeLevel + ConfigManager.I.appConfig.challengeAppearsAboveLevel;
            fixedChalLevel = Mathf.Clamp(fixedChalLevel, 1, ConfigManager.I.battleConfig.maxLevel);

            return avgLevel >= fixedChalLevel;
        }

        public int NextChallengeNumber
        {
            get
            {
                if (ConfigManager.I.appConfig.forceChallengeNumber)
                    return ConfigManager.I.appConfig.forcedChallengeNumber;
                return DataManager.I.GetGameState().profile.challengelevel;
            }
        }

        public void CompleteChallenge()
        {
            // Advances from the possibly forced number and stops at the last challenge: with
            // nChallengesBeforeRepeat at 10, completing number 9 stores 9 again rather than 10.
            int nextChallengeLevel = DataManager.I.matchManager.NextChallengeNumber + 1;
            if (nextChallengeLevel >= ConfigManager.I.appConfig.nChallengesBeforeRepeat)
                nextChallengeLevel = ConfigManager.I.appConfig.nChallengesBeforeRepeat - 1;
            
            DataManager.I.GetGameState().profile.challengelevel = nextChallengeLevel;
            // Forces a fresh threshold draw before the next challenge.
            nextBattlesBeforeChallenge = -1;
        }

		public int NextChallengeLevel
		{
            get
            {
                return GetNextChallengeData().teamAvgLevel;
            }
		}

		public ChallengeData GetNextChallengeData()
		{
			return GetChallengeData(NextChallengeNumber);
		}

		public ChallengeData GetChallengeData(int challengeNumber)
		{
			int teamAvgLevel = 1;
			float difficultyRatio = 1;
			int shards = 0;

			string unit1 = string.Empty;
			string unit2 = string.Empty;
			string unit3 = string.Empty;
			// Without the sheet the defaults stand: level 1, ratio 1, no shards and empty unit
			// keys.
			if (ConfigManager.I.appConfig.useGoogleSheets)
			{
				var challengesSheet = SheetDataManager.I.ChallengeSheet;
				var nChallenges = ConfigManager.I.appConfig.nChallengesBeforeRepeat;
				// The number wraps by the challenge count, so with 10 challenges, number 12 reads
				// the row numbered 2.
				var rowIndex = challengesSheet.RowIndexWithValue("number", (challengeNumber % nChallenges).ToString());

				teamAvgLevel = int.Parse(challengesSheet.GetValue(rowIndex, "level"));
				unit1 = challengesSheet.GetValue(rowIndex, "unit1");
				unit2 = challengesSheet.GetValue(rowIndex, "unit2");
				unit3 = challengesSheet.GetValue(rowIndex, "unit3");
				// Invariant culture keeps decimal parsing the same on any device locale; int.Parse
				// and float.Parse throw on a non-numeric cell.
				difficultyRatio = float.Parse(challengesSheet.GetValue(rowIndex, "difficulty"), CultureInfo.InvariantCulture);
				shards = int.Parse(challengesSheet.GetValue(rowIndex, "shards"));
			}

			return new ChallengeData
			{
				teamAvgLevel = teamAvgLevel,
				difficultyRatio = difficultyRatio,
				unit1 = unit1,
				unit2 = unit2,
				unit3 = unit3,
				shards = shards
			};
		}
        #endregion

        public void SetMatchType(MatchType matchType, bool showResultsScreen = true, bool ignoreIfAlreadySet = false)
        {
            // With ignoreIfAlreadySet and an unchanged type, showResultsScreen also keeps its
            // previous value.
            if (ignoreIfAlreadySet && MatchConfig.MatchType == matchType) return;
            MatchConfig.MatchType = matchType;
            MatchConfig.showResultsScreen = showResultsScreen;
        }
    }

	public class ChallengeData
	{
		public int teamAvgLevel;
		public string unit1;
		public string unit2;
		public string unit3;
		public float difficultyRatio;
		public int shards;
	}
}

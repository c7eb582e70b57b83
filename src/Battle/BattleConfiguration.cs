/*
 * Describes how a match is set up and what it produced. ChallengeMatchGenerator builds the enemy
 * team from the next challenge's data held by the match manager. MatchConfig turns the chosen
 * match type and difficulty into a localized title and an AI difficulty ratio. MatchResult carries
 * the outcome of a finished match. Both the title and the ratio read the current challenge number
 * and profile through DataManager.I and ConfigManager.I at the moment they are read.
 */
namespace RenraVio.Battle
{
	public class ChallengeMatchGenerator : IMatchGenerator
    {
		private TeamData team;
		public TeamData EnemyTeam { get { return team; } }

        public void GenerateTeam()
        {
            
            // The same average level goes to all three units, so the challenge team is
            // level-uniform; its three unit keys come straight from the challenge row.
            var challengeData = DataManager.I.matchManager.GetNextChallengeData();
            team = new TeamData
            {
                { challengeData.unit1,challengeData.teamAvgLevel },
                { challengeData.unit2,challengeData.teamAvgLevel },
                { challengeData.unit3,challengeData.teamAvgLevel }
            };
        }

        /// <summary>
        /// Left empty: a challenge team keeps the units and level set in GenerateTeam whatever
        /// difficulty is passed.
        /// </summary>
        public void RefreshTeam(MatchDifficulty difficulty)
        {
		}
    }


    #region CONFIG
    [System.Serializable]
	public class MatchConfig
	{
		public MatchType MatchType;
		public MatchDifficulty Difficulty = MatchDifficulty.Normal;
		public bool showResultsScreen;

		public string MatchTitle
		{
			get
			{
                string matchTitle = string.Empty;
				switch (MatchType)
				{
					case MatchType.Training:
                        matchTitle = Localization.GetText("UI_action_training", true);
						break;
					case MatchType.Random:
                    case MatchType.Tutorial:
                        matchTitle = Localization.GetText("UI_action_combat", true);
						break;
					case MatchType.Challenge:
                        matchTitle = Localization.GetText("UI_arena_challenge_number", true);
                        matchTitle = Localization.ReplaceParameter(matchTitle, DataManager.I.matchManager.NextChallengeNumber.ToString());
						break;
                    default:
                        // Any match type not listed above makes reading the title throw instead of
                        // returning an empty string.
                        throw new System.ArgumentOutOfRangeException();
				}
                return matchTitle;
			}
		}

        public float DifficultyRatio
        {
            get
            {
                // Challenges take their ratio from the challenge data and skip both the difficulty
                // setting and the early-battle nerf below.
                if (MatchType == MatchType.Challenge)
                    return DataManager.I.matchManager.GetNextChallengeData().difficultyRatio;
                
                float ratio = 1;
                // A difficulty not listed keeps the ratio at 1.
                switch (Difficulty)
                {
                    case MatchDifficulty.Easy:
                        ratio = ConfigManager.I.battleConfig.easyAIConfig.difficultyRatio;
                        break;
                    case MatchDifficulty.Normal:
                        ratio = ConfigManager.I.battleConfig.normalAIConfig.difficultyRatio;
                        break;
                    case MatchDifficulty.Hard:
                        ratio = ConfigManager.I.battleConfig.hardAIConfig.difficultyRatio;
                        break;
                    default:
                        break;
                }

				float nerfRatio = 1f;
				if (MatchType != MatchType.Tutorial)
				{
					int battlesNumber = DataManager.I.profileManager.PersistentData.GameState.profile.totalbattles;
					if (battlesNumber <= ConfigManager.I.battleConfig.nNerfedBattles)
					{
						float singlenerfratio = ConfigManager.I.battleConfig.nerfedBattleDifficulty / ConfigManager.I.battleConfig.nNerfedBattles;
						// Scales the ratio down over a player's first battles. If nNerfedBattles
						// is 5 and the division gives 0.1, a battle count of 1 gives 1 - 0.1 * 5 =
						// 0.5 and a count of 5 gives 0.9. From a count of 6 on, the branch is
						// skipped and the nerf stays 1.
						nerfRatio = 1f - singlenerfratio * (ConfigManager.I.battleConfig.nNerfedBattles - (battlesNumber - 1));
					}
				}

                return ratio * nerfRatio;
            }
        }
    }
    #endregion


    #region RESULT
    /// <summary>
    /// Plain record of a finished match, stored through MatchManager.SetMatchResults and read back
    /// through LatestMatchResult.
    /// </summary>
    public class MatchResult
	{
		public MatchType matchType;
        public int shardsGain;
		public bool playerWon;
		public bool quitBattle;
		public bool showResultsScreen;
        public int duration;
	}
    #endregion
}

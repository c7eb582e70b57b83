/*
 * Builds a sparring enemy team of three copies of the configured training unit at level 1;
 * refreshing afterwards changes nothing, whatever the difficulty.
 */
namespace RenraVio.Battle
{
	public class TrainingMatchGenerator : IMatchGenerator
	{
		public TeamData EnemyTeam { get { return team; } }

		private TeamData team;

		public void GenerateTeam()
		{
			string sparringKey = ConfigManager.I.appConfig.trainingUnitKey;
			team = new TeamData { { sparringKey, 1 }, { sparringKey, 1 }, { sparringKey, 1 } };

			RefreshTeam( MatchDifficulty.Normal );
		}

		public void RefreshTeam( MatchDifficulty difficulty )
		{
		}
	}
}

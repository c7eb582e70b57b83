/*
 * Builds a fixed tutorial enemy team of three named units at level 1; refreshing does nothing.
 */
namespace RenraVio.Battle
{
	public class TutorialMatchGenerator : IMatchGenerator
	{
		public TeamData EnemyTeam { get { return team; } }

		private TeamData team;

		public void GenerateTeam()
		{
			team = new TeamData { { "Gredd", 1 }, { "Voidus", 1 }, { "Kratus", 1 } };
		}

		public void RefreshTeam( MatchDifficulty difficulty )
		{
		}
	}
}

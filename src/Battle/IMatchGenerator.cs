/*
 * Defines difficulty levels and a contract for producing an enemy TeamData, read through
 * EnemyTeam.
 */
using UnityEngine;

namespace RenraVio.Battle
{
    public enum MatchDifficulty
    {
        Easy,
        Normal,
        Hard
    }

    public interface IMatchGenerator
    {
        void GenerateTeam();
        TeamData EnemyTeam { get; }
        void RefreshTeam(MatchDifficulty difficulty);
    }

}

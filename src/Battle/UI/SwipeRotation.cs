using System;
using RenraVio.UI;
using UnityEngine;

namespace RenraVio.Battle.UI
{
  /// <summary>
  /// Sits with a SwipeDetector on the battle's swipe area: a swipe rotates the player's team, right
  /// clockwise and left counterclockwise, under the same rules as the rotate buttons (only while
  /// the battle plays, and not while a rotation is still pending). onSwipe follows each rotation.
  /// </summary>
  public class SwipeRotation : MonoBehaviour
  {
    public Action onSwipe;

    void Start()
    {
      GetComponent<SwipeDetector>().OnSwipe += HandleSwipe;
    }

    void HandleSwipe(SwipeData data)
    {
      if (!BattleManager.I.IsPhase(BattleManager.BattlePhase.Play)) return;

      var team = BattleManager.I.PlayerBattleTeam;
      if (BattleManager.I.IsTeamActionPending(team, BattleActionType.RotateClockwise)
        || BattleManager.I.IsTeamActionPending(team, BattleActionType.RotateCounterClockwise))
      {
        return;
      }

      team.RotateRequest(data.Direction == SwipeDirection.Right ? RotationDirection.Clockwise : RotationDirection.CounterClockwise);
      onSwipe.Trigger();
    }
  }
}

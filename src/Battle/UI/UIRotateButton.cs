/*
 * A rotation button for one direction that sends a rotate request for the player team during play.
 * It glows while its own rotation is pending and is disabled while either rotation is pending. It
 * hides itself in tutorial battles.
 */
using UnityEngine;
using RenraVio.UI;
using UnityEngine.Events;

namespace RenraVio.Battle.UI
{
  public class UIRotateButton : UIButton
  {
    public RotationDirection direction;
    public UnityEngine.UI.Image glowingImage;

    void Start()
    {
      SetGlowing(false);
      if (BattleManager.I.IsTutorialBattle)
      {
        gameObject.SetActive(false);
      }
    }

    protected override void OnTrigger()
    {
      if (!BattleManager.I.IsPhase(BattleManager.BattlePhase.Play)) return;

      BattleManager.I.PlayerBattleTeam.RotateRequest(direction);
    }

    void Update()
    {
      if (!BattleManager.I.IsPhase(BattleManager.BattlePhase.Play)) return;

      var team = BattleManager.I.PlayerBattleTeam;
      // The inverse action is the other direction, so one queued rotation locks both buttons until
      // it is handled.
      var actionType = direction == RotationDirection.Clockwise ? BattleActionType.RotateClockwise : BattleActionType.RotateCounterClockwise;
      var actionTypeInv = direction == RotationDirection.Clockwise ? BattleActionType.RotateCounterClockwise : BattleActionType.RotateClockwise;

      var isPending = BattleManager.I.IsTeamActionPending(team, actionType);
      var isPendingInv = BattleManager.I.IsTeamActionPending(team, actionTypeInv);

      SetGlowing(isPending);
      SetEnabled(!isPending && !isPendingInv);
    }

    void SetGlowing(bool glowing)
    {
      glowingImage.gameObject.SetActive(glowing);
    }
  }

}

/*
 * A button that asks the player team for its hyperbeast attack once per battle. It is blocked for
 * a two-second delay of play time, glows while the request is pending, and hides itself when the
 * team performs the attack.
 */
using RenraVio.UI;
using UnityEngine;

namespace RenraVio.Battle.UI
{
  public class UIHyperBeastButton : UIButton
  {
    public UnityEngine.UI.Image glowingImage;
    bool alreadyClicked = false;

    /// <summary>
    /// This counts down only in Update during the Play phase, so time spent outside that phase does
    /// not use it up.
    /// </summary>
    float availabilityDelay = 2f;

    public void ResetState()
    {
      SetGlowing(false);

      if (!BattleManagerView.I.CanPerformHyperBeastAttack())
      {
        gameObject.SetActive(false);
      }
      if (BattleManager.I.IsTutorialBattle)
      {
        gameObject.SetActive(false);
      }
    }

    protected override void OnTrigger()
    {
      if (alreadyClicked) return;
      if (!BattleManager.I.IsPhase(BattleManager.BattlePhase.Play)) return;
      // Tutorial battles skip the delay.
      if (availabilityDelay > 0 && (!BattleManager.I.IsTutorialBattle)) return;
      // This is set before the request, so every later click returns at once.
      alreadyClicked = true;

      BattleManager.I.PlayerBattleTeam.HyperBeastRequest();

      var actionTeam = BattleManager.I.PlayerBattleTeam;

      // The handler hides the button when the team reports a HyperBeastAttack.
      actionTeam.onActionPerform += HandleActionPerform;
    }

    void HandleActionPerform(BattleTeam team, BattleActionType actionType)
    {
      if (actionType == BattleActionType.HyperBeastAttack)
      {
        gameObject.SetActive(false);
      }
    }

    void Update()
    {
      if (!BattleManager.I.IsPhase(BattleManager.BattlePhase.Play)) return;

      if (availabilityDelay > 0f)
      {
        availabilityDelay -= Time.deltaTime;
        // The glow and enabled state are left untouched until the delay ends.
        return;
      }

      var isPending = BattleManager.I.IsTeamActionPending(
        BattleManager.I.PlayerBattleTeam,
        BattleActionType.HyperBeastAttack);

      SetGlowing(isPending);
      SetEnabled(!isPending && BattleManagerView.I.CanPerformHyperBeastAttack());
    }

    private void SetGlowing(bool glowing)
    {
      glowingImage.gameObject.SetActive(glowing);
    }
  }
}

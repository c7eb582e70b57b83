/*
 * An avatar button that asks its unit for an elemental attack during play and shakes when the
 * request is refused. It glows and is disabled while that attack is pending but not yet
 * performing.
 */
using UnityEngine;
using UnityEngine.UI;
using RenraVio.UI;

namespace RenraVio.Battle.UI
{
  public class UIUnitBattleAvatarButton : UIButton
  {
    BattleUnitView battleUnitView;
    public Image glowingImage;
    public Image interactableImage;

    void Start()
    {
      SetGlowing(false);
    }

    public void SetUnit(BattleUnitView battleUnitView)
    {
      this.battleUnitView = battleUnitView;
      interactableImage.color = ColorHelper.ElementToColor(battleUnitView.BattleUnit.Element);
    }

    protected override void OnTrigger()
    {
      if (!BattleManager.I.IsPhase(BattleManager.BattlePhase.Play)) return;

      var result = battleUnitView.BattleUnit.TryRequestAction(BattleActionType.ElementalAttack);

      // With the testVFX setting, the enemy at the same slot index also requests its attack. Only
      // the player unit's result decides the shake.
      if (ConfigManager.I.battleConfig.testVFX)
      {
        BattleManager.I.EnemyBattleTeam.GetUnitAtSlot(battleUnitView.BattleUnit.SlotIndex)
        .TryRequestAction(BattleActionType.ElementalAttack);
      }


      if (!result)
      {
        PlayAnim("DisabledShake");
      }
    }

    void Update()
    {
      if (!BattleManager.I.IsPhase(BattleManager.BattlePhase.Play)) return;

      var isPending = BattleManager.I.IsUnitActionPendingAndNotPerforming(battleUnitView.BattleUnit, BattleActionType.ElementalAttack);

      SetGlowing(isPending);
      SetEnabled(!isPending);
    }

    void SetGlowing(bool glowing)
    {
      glowingImage.enabled = glowing;
    }
  }

}

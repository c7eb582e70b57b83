/*
 * The player unit's card on the battle HUD. SetUnit loads its portrait and element art, hands the
 * unit to the child attack button, and subscribes to the unit's action and death events to fire
 * animator triggers. Each frame the power and attack bars ease toward the unit's current ratios,
 * and the gem count and focus flag are set on the animator.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle.UI
{
  public class UIUnitBattleAvatar : MonoBehaviour
  {
    BattleUnitView battleUnitView;
    public UIUnitPowerBar unitPowerBar;
    public UIUnitPhysicalBar unitPhysicalBar;
    public Animator avatarAnimator;

    public Image portraitImage;
    public Image bgImage;
    public Image gem1Image;
    public Image gem2Image;
    public Image skillbarImage;
    public Image portraitTopImage;

    /// <summary>
    /// Holds the previous frame's gem count, so a sound plays only when the count changes to 1 or
    /// 2. It starts at 0, so dropping back to 0 is silent.
    /// </summary>
    private int lastGems;

    public float powerFillSpeed = 1f;
    public float physicalFillSpeed = 1f;

    public BattleUnit BattleUnit
    {
      get
      {
        return battleUnitView.BattleUnit;
      }
    }

    public void SetUnit(BattleUnitView battleUnitView)
    {
      this.battleUnitView = battleUnitView;

      portraitImage.sprite = DataLoader.LoadCardPortrait(battleUnitView.BattleUnit.Key);
      bgImage.sprite = DataLoader.LoadCardBackground(battleUnitView.BattleUnit.Element);
      gem1Image.sprite = DataLoader.LoadElementalImage("gem", battleUnitView.BattleUnit.Element);
      gem2Image.sprite = gem1Image.sprite;
      skillbarImage.sprite = DataLoader.LoadElementalImage("skillbar", battleUnitView.BattleUnit.Element);
      portraitTopImage.sprite = DataLoader.LoadElementalImage("portrait_top", battleUnitView.BattleUnit.Element);

      GetComponentInChildren<UIUnitBattleAvatarButton>().SetUnit(battleUnitView);

      battleUnitView.BattleUnit.onActionPerform += HandleActionPerform;
      battleUnitView.BattleUnit.onDie += HandleDeath;
    }

    void HandleActionPerform(BattleUnit battleUnit, BattleActionType actionType, UnitActionParameters pars, System.Action actionLogic)
    {
      if (actionType == BattleActionType.ElementalAttack)
      {
        avatarAnimator.SetTrigger("AbilityUsed");
      }
    }

    void HandleDeath(BattleUnit bu)
    {
      avatarAnimator.SetTrigger("OnDeath");
    }

    void Update()
    {
      if (battleUnitView == null)
        return;


      var skillPowerRatio = battleUnitView.BattleUnit.CurrentElementalPower * 1f / battleUnitView.BattleUnit.MaximumElementalPower;
      // Easing starts from the bar's own CurrentValue, so each frame moves at most powerFillSpeed
      // times the frame time. At speed 1 and 0.02 s, a bar at 0.2 aiming for 0.8 reaches 0.22.
      unitPowerBar.SetValue(Mathf.MoveTowards(unitPowerBar.CurrentValue, skillPowerRatio, powerFillSpeed * Time.deltaTime));

      var physicalPowerRatio = battleUnitView.BattleUnit.CurrentAttackTicks * 1f / battleUnitView.BattleUnit.MaximumAttackTicks;
      unitPhysicalBar.SetValue(Mathf.MoveTowards(unitPhysicalBar.CurrentValue, physicalPowerRatio, physicalFillSpeed * Time.deltaTime));

      int gems = 0;
      // Strong is checked first, so a unit that can do both shows two gems.
      if (battleUnitView.BattleUnit.CanPerformElementalAttack(ElementalAttackType.Strong))
      {
        if (lastGems != 2)
        {
          SFXManager.I.PlaySFX("Battle_Special_2_Active");
        }
        gems = 2;
      }
      else if (battleUnitView.BattleUnit.CanPerformElementalAttack(ElementalAttackType.Normal))
      {
        if (lastGems != 1)
        {
          SFXManager.I.PlaySFX("Battle_Special_1_Active");
        }
        gems = 1;
      }

      avatarAnimator.SetInteger("gems", gems);
      lastGems = gems;
      avatarAnimator.SetBool("focus", battleUnitView.BattleUnit.CanPerformFocusAttack());
    }
  }
}

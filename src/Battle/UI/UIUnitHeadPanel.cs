/*
 * A floating panel that follows one unit on screen and shows its health bar, status text and
 * damage numbers. SetUnit subscribes to the unit's damage and death events, and the health bar
 * starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle.UI
{
  public class UIUnitHeadPanel : MonoBehaviour
  {
    public UIAIDebugText uiAIDebugText;
    public Text debugTextUI;

    BattleUnitView battleUnitView;

    public UIHealthBar healthBar;
    public UIDamageText uiDamageText;

    public void SetUnit(BattleUnitView battleUnitView)
    {
      this.battleUnitView = battleUnitView;
      battleUnitView.BattleUnit.onReceiveDamage += HandleReceiveDamage;
      battleUnitView.BattleUnit.onDie += HandleDeath;
      if (battleUnitView.BattleUnit.UnitData.IsTrainingUnit)
      {
        healthBar.gameObject.SetActive(false);
      }
      uiAIDebugText.SetUnit(battleUnitView.BattleUnit);

      ShowHealth(false);
    }

    void HandleDeath(BattleUnit battleUnit)
    {
      healthBar.gameObject.SetActive(false);
    }

    void HandleReceiveDamage(BattleUnit attacker, BattleUnit defender, int dmgValue, ElementalAttackType elementalAttackType, BattleActionType actionType)
    {
      uiDamageText.HandleDamageReceived(attacker, defender, dmgValue, elementalAttackType, actionType);
    }

    void Update()
    {
      if (battleUnitView == null)
        return;


      // Stretch on horizontal aspect
      float currentAspect = Screen.width * 1f / Screen.height;
      // The scale is 1 at 16:9. At an aspect of 2.0 the ratio is 1.125 and the scale is 1 /
      // 1.09375, about 0.91, so wider screens shrink the panel.
      float ratio = currentAspect / 1.7777778f;
      float min = 0.75f; // 0..1
      transform.localScale = Vector3.one / ((-1f + ratio) * min + 1f);

      debugTextUI.text = battleUnitView.BattleUnit.StatusText;

      // The unit's world position is projected through the battle camera every frame, so the panel
      // tracks its movement.
      transform.position = BattlePositioner.I.cameraOrtho.WorldToScreenPoint(battleUnitView.transform.position);

      var healthPercent = battleUnitView.BattleUnit.RemainingHealth * 1f / BattleFormulas.MaxHealth(battleUnitView.BattleUnit);
      healthBar.SetValue(healthPercent);
      // At a unit y scale of 1 the bar sits at 197. At 1.2 it rises to 237.
      healthBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 197 + 200 * (battleUnitView.transform.localScale.y - 1));
    }

    public void ShowHealth(bool choice)
    {
      // A dead unit's bar stays hidden whatever the caller asks.
      if (battleUnitView.BattleUnit.IsDead)
      {
        choice = false;
      }
      healthBar.gameObject.SetActive(choice);
    }
  }
}

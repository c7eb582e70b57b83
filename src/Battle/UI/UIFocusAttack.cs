/*
 * Plays a full-screen focus attack banner for one unit as a coroutine. The battle HUD is hidden
 * for duration seconds and restored afterwards.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle.UI
{
  public class UIFocusAttack : MonoBehaviour
  {
    public Image unitPortraitImage;
    public Image backgroundImage;

    public float duration = 2f;

    public IEnumerator ShowForUnitCO(BattleUnitView battleUnitView)
    {
      // Units in the Left slot keep an x scale of 1. Any other position mirrors the banner with an
      // x scale of -1.
      int unitDir = battleUnitView.Slot.position == BattlePosition.Left ? 1 : -1;
      transform.localScale = new Vector3(unitDir, 1f, 1f);

      int dy = battleUnitView.BattleUnit.UnitData.ViewData.focus_dy;
      // focus_dy shifts the portrait per unit from a base height of -190, so a dy of 40 places it
      // at -150.
      unitPortraitImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -190 + dy);

      gameObject.SetActive(true);
      BattleManagerView.I.uiBattlePanel.ShowUIForFocus(false);

      unitPortraitImage.sprite = DataLoader.LoadUnitBattleSprite(battleUnitView.BattleUnit.Key);
      backgroundImage.sprite = DataLoader.LoadFocusBackground(battleUnitView.BattleUnit.Element);

      GetComponent<Animation>().Play();

      yield return new WaitForSeconds(duration);

      gameObject.SetActive(false);
      BattleManagerView.I.uiBattlePanel.ShowUIForFocus(true);
    }
  }
}

/*
 * Shows a floating damage number for one hit. The component on the head panel stays a hidden
 * template. Each HandleDamageReceived makes a copy under the same parent, and the copy sets its
 * size and colour from a damage ratio, plays its animation and destroys itself after 1.5 seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace RenraVio.Battle.UI
{
  public class UIDamageText : MonoBehaviour
  {
    public Animation damageAnimation;

    public Text baseDamage;
    public Text criticalDamage;
    public Text focusDamage;
    private Coroutine coroutine;

    public void Awake()
    {
      baseDamage.gameObject.SetActive(false);
      criticalDamage.gameObject.SetActive(false);
      focusDamage.gameObject.SetActive(false);
    }

    public void HandleDamageReceived(BattleUnit attacker, BattleUnit defender, int dmgValue, ElementalAttackType elementalAttackType, BattleActionType actionType)
    {
      var medianDamage = BattleFormulas.MedianDamageTo(
        attacker,
        defender,
        elementalAttackType,
        actionType);

      // The ratio is the square of the hit times the median from BattleFormulas, clamped to 0..2.
      // Show uses it to pick the colour band and the font size.
      var ratio = Mathf.Clamp(dmgValue * dmgValue * medianDamage, 0f, 2f);

      if (ConfigManager.BattleConfig.battleVerbose)
      {
        Debug.Log("Damage: " + dmgValue + " - Type: " + actionType + "/" + elementalAttackType + " - Ratio: " + ratio.ToString("0.00"));
        Debug.Log("------------------------");
      }

      // The template's texts are hidden before copying, so the copy starts with only the text that
      // Show turns on.
      baseDamage.gameObject.SetActive(false);
      criticalDamage.gameObject.SetActive(false);
      focusDamage.gameObject.SetActive(false);

      var newGO = Instantiate(gameObject, transform.parent);
      newGO.name = "TextDamagePrefab_Copy";
      var uiDamageText = newGO.GetComponent<UIDamageText>();

      uiDamageText.Show(dmgValue.ToString(),ratio);
    }

    void Show(string str, float ratio)
    {
      // Moves the copy by up to 30 units sideways and 20 up or down, so quick hits do not stack
      // exactly.
      GetComponent<RectTransform>().anchoredPosition +=
        new Vector2(30 * Random.Range(-1f, 1f),
                    20 * Random.Range(-1f, 1f));

      baseDamage.text = str;
      baseDamage.gameObject.SetActive(true);

      // The colour bands break at 0.3, 0.6, 0.9 and 1.2. For example, a ratio of 0.75 picks the
      // normal colour.
      if (ratio < 0.3f)
      {
        baseDamage.GetComponent<GradientColor>().secondColor = ConfigManager.BattleConfig.damageColorVeryLow;
      }
      else if (ratio < 0.6f)
      {
        baseDamage.GetComponent<GradientColor>().secondColor = ConfigManager.BattleConfig.damageColorLow;
      }
      else if (ratio < 0.9f)
      {
        baseDamage.GetComponent<GradientColor>().secondColor = ConfigManager.BattleConfig.damageColorNormal;
      }
      else if (ratio < 1.2f)
      {
        baseDamage.GetComponent<GradientColor>().secondColor = ConfigManager.BattleConfig.damageColorHigh;
      }
      else
      {
        baseDamage.GetComponent<GradientColor>().secondColor = ConfigManager.BattleConfig.damageColorVeryHigh;
      }

      // A ratio of 0 gives size 20, 1 gives 55 and 2 gives 90. A ratio of 0.75 gives round(46.25)
      // = 46.
      baseDamage.fontSize = Mathf.RoundToInt(20 + 35 * ratio);

      damageAnimation.Play("TextDamage");

      // Activation must come first, because Unity refuses StartCoroutine on an inactive object.
      gameObject.SetActive(true);

      coroutine = StartCoroutine(DestroyDamageInstCO());
    }

    IEnumerator DestroyDamageInstCO()
    {
      yield return new WaitForSeconds(1.5f);
      Destroy(gameObject);
    }

    private void OnDisable()
    {
      // Only copies start the coroutine. Disabling the template therefore leaves it alive, while a
      // disabled copy is destroyed at once.
      if (coroutine != null)
        Destroy(gameObject);
    }
  }
}

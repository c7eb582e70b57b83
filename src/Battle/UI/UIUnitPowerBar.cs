/*
 * Maps a 0..1 power value onto the fill range minRatio..maxRatio and reads it back the same way,
 * so callers can ease from the shown value. With the defaults, 1 fills 0.75.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle.UI
{
  public class UIUnitPowerBar : MonoBehaviour
  {
    public Image uiBar;

    public float minRatio = 0.25f;
    public float maxRatio = 0.75f;

    public float CurrentValue
    {
      get
      {
        return Mathf.InverseLerp(minRatio, maxRatio, uiBar.fillAmount);
      }
    }

    public void SetValue(float v)
    {
      uiBar.fillAmount = Mathf.Lerp(minRatio, maxRatio, v);
    }
  }
}

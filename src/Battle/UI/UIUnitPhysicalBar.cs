/*
 * Maps a 0..1 value onto the image fill range minRatio..maxRatio and back again. With the
 * defaults, 0 fills 0.25, 0.5 fills 0.5 and 1 fills 0.75.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle.UI
{
  public class UIUnitPhysicalBar : MonoBehaviour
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

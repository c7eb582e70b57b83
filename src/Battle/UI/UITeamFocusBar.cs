/*
 * Eases the team focus gauge toward a target value on each call and drives the animator's Value
 * parameter. It plays the charged sound once each time the gauge reaches full.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle.UI
{
  public class UITeamFocusBar : MonoBehaviour
  {
    public RectTransform fillerBar;

    public int minWidth;
    public int maxWidth = 600;

    public float barFillSpeed = 1f;

    private Animator animator;

    private bool full;

    private void Awake()
    {
      animator = GetComponent<Animator>();
    }

    public void SetValue(float v)
    {
      // While the bar is hidden it freezes, and it later resumes from its current width.
      if (!isActiveAndEnabled) return;

      // The mapping is inverted, to match the Lerp below: width maxWidth reads as 0 and minWidth
      // as 1. With widths 0..600, a width of 600 reads as 0.
      var currentValue = Mathf.InverseLerp(maxWidth, minWidth, fillerBar.rect.width);
      var newValue = Mathf.MoveTowards(currentValue, v, barFillSpeed * Time.deltaTime);

      fillerBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(maxWidth, minWidth, newValue));

      animator.SetFloat("Value", newValue);
      if (newValue >= 1 && !full)
      {
        full = true;
        SFXManager.I.PlaySFX("Battle_Focus_Charged");
      }
      else if (newValue < 1)
      {
        full = false;
      }
    }
  }
}

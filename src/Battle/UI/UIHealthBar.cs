/*
 * Draws a unit's health as two bars. The main bar jumps to the new value on each call, while the
 * late bar eases toward it and so shows recent loss. The main sprite changes at two thresholds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle.UI
{
  public class UIHealthBar : MonoBehaviour
  {
    public Image mainFillerBar;
    public Image lateFillerBar;
    public Sprite highLifeSprite;
    public Sprite midLifeSprite;
    public Sprite lowLifeSprite;

    public int minWidth;
    public int maxWidth = 600;

    public float lateFillSpeed = 1f;

    public float midLifeThreshold = 0.3f;
    public float lowLifeThreshold = 0.15f;

    public void SetValue(float v)
    {
      mainFillerBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(minWidth, maxWidth, v));

      var valueLate = Mathf.InverseLerp(minWidth, maxWidth, lateFillerBar.rectTransform.rect.width);
      // The late bar's current value is read back from its width. With widths 0..600, speed 1 and
      // a 0.02 s frame, a late bar at 600 chasing 0.5 shrinks to 588.
      lateFillerBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(minWidth, maxWidth, Mathf.MoveTowards(valueLate, v, lateFillSpeed * Time.deltaTime)));

      mainFillerBar.sprite = highLifeSprite;

      if (v <= midLifeThreshold)
      {
        mainFillerBar.sprite = midLifeSprite;
      }
      // This is checked after the mid test, so values at or below lowLifeThreshold end on the low
      // sprite.
      if (v <= lowLifeThreshold)
      {
        mainFillerBar.sprite = lowLifeSprite;
      }
    }
  }
}

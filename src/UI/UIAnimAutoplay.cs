/*
 * Plays the object's Animation component every time the object is enabled.
 */
using UnityEngine;

namespace RenraVio.UI
{
  public class UIAnimAutoplay : MonoBehaviour
  {
    private void OnEnable()
    {
      GetComponent<Animation>().Play();
    }
  }
}

/*
 * Quits the application on the Escape key, which Unity also reports for the Android back button.
 * This happens only on the main menu with no modal open.
 */
using UnityEngine;

namespace RenraVio.UI
{
  public class UIAndroidActions : MonoBehaviour
  {

    // Update is called once per frame
    void Update()
    {
      if (Input.GetKeyDown(KeyCode.Escape))
      {
        if (UIManager.I.IsMenu(UIMenuType.MainMenu) && !UIManager.I.IsAnyModalOpen())
        {
          Application.Quit();
        }
      }
    }
  }
}

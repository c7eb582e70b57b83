/*
 * Builds and drives the battle HUD. Initialise creates one head panel per unit and one avatar per
 * player unit from template objects. After that, the team focus bar follows the player team's
 * focus every frame. The remaining public methods are called by the battle-start, focus and
 * hyperbeast sequences to hide or restore the pause button, focus bar, action bars, unit graphics
 * and health bars. Each of them keeps the pause button hidden in tutorial battles.
 */
using System.Collections.Generic;
using RenraVio.UI;
using UnityEngine;

namespace RenraVio.Battle.UI
{
  public class UIBattlePanel : MonoBehaviour
  {
    BattleManagerView battleManagerView;

    public UIUnitHeadPanel uiUnitHeadPanelPrefab;
    public UIUnitBattleAvatar UiUnitBattleAvatarPrefab;

    List<UIUnitHeadPanel> unitHeadPanels = new List<UIUnitHeadPanel>();

    [HideInInspector]
    public List<UIUnitBattleAvatar> unitBattleAvatars = new List<UIUnitBattleAvatar>();

    /// <summary>
    /// UpdateUI returns at once until Initialise sets this, because Update can run on frames before
    /// Initialise.
    /// </summary>
    bool initialised = false;

    public UITeamFocusBar uiTeamFocusBar;
    public UIRotateButton[] rotateButtons;
    public UIHyperBeastButton hyperbeastButton;
    public UIButton pauseButton;
    public RectTransform uiAboveActions;
    public RectTransform uiBelowActions;

    public GameObject swipeArea;

    public void Initialise(BattleManagerView battleManagerView)
    {
      initialised = true;
      pauseButton.gameObject.SetActive(false);
      swipeArea.gameObject.SetActive(false);
      this.battleManagerView = battleManagerView;


      // Head panels go to every unit, enemies included, while avatars go to player units only. The
      // templates are hidden after copying, so only the copies stay on screen.
      foreach (BattleUnitView item in battleManagerView.AllUnits)
      {
        var uiUnitHeadPanel = uiUnitHeadPanelPrefab.DuplicateInstance();
        uiUnitHeadPanel.SetUnit(item);
        unitHeadPanels.Add(uiUnitHeadPanel);
      }
      uiUnitHeadPanelPrefab.gameObject.SetActive(false);

      foreach (BattleUnitView item in battleManagerView.PlayerUnits)
      {
        var uiUnitBattleAvatar = UiUnitBattleAvatarPrefab.DuplicateInstance();
        uiUnitBattleAvatar.SetUnit(item);
        unitBattleAvatars.Add(uiUnitBattleAvatar);
      }
      UiUnitBattleAvatarPrefab.gameObject.SetActive(false);

      ResetState();
    }

    void ResetState()
    {
      hyperbeastButton.ResetState();
      UpdateUI();
    }

    void Update()
    {
      UpdateUI();
    }

    void UpdateUI()
    {
      if (!initialised)
        return;


      var team = BattleManager.I.PlayerBattleTeam;

      // Multiplying by 1f makes this a float division, so 30 of 100 gives 0.3 instead of integer
      // 0. A maximum of zero gives infinity or NaN instead of an exception.
      uiTeamFocusBar.SetValue(team.CurrentFocusPower * 1f / team.MaximumFocusPower);
    }

    public void HandleBattleStart()
    {
      if (!BattleManager.I.IsTutorialBattle)
      {
        pauseButton.gameObject.SetActive(true);
      }
      swipeArea.gameObject.SetActive(true);
      ShowHeadPanels(true);
    }

    public void ShowHeadPanels(bool choice)
    {
      unitHeadPanels.ForEach(ui => ui.ShowHealth(choice));
    }
    public void ShowUIForFocus(bool choice)
    {
      pauseButton.gameObject.SetActive(choice);
      uiTeamFocusBar.gameObject.SetActive(choice);
      unitHeadPanels.ForEach(ui => ui.ShowHealth(choice));

      if (BattleManager.I.IsTutorialBattle)
      {
        pauseButton.gameObject.SetActive(false);
      }
    }

    public void ShowUIForHyperBeast(bool choice)
    {
      // Shifting the action bars 500 units up and down moves them off screen without deactivating
      // them. When choice is true they go back to their rest positions.
      uiAboveActions.anchoredPosition = choice ? new Vector2(0, -83.7f) : Vector2.up * 500f;
      uiBelowActions.anchoredPosition = choice ? Vector2.zero : Vector2.down * 500f;

      pauseButton.gameObject.SetActive(choice);

      foreach (var item in BattleManagerView.I.AllUnits)
      {
        // Dead units are skipped, so restoring the view does not bring their graphics back.
        if (!item.BattleUnit.IsDead)
        {
          item.ShowGraphics(choice);
        }
      }

      unitHeadPanels.ForEach(ui => ui.ShowHealth(choice));

      // This runs after the toggle above, so tutorial battles override choice.
      if (BattleManager.I.IsTutorialBattle)
      {
        pauseButton.gameObject.SetActive(false);
      }
    }
  }
}

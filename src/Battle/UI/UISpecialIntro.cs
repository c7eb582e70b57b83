/*
 * Plays the intro that shows every combatant's portrait. Trigger activates the object and starts
 * the coroutine. The coroutine first checks CanPerformSpecialintro and hides itself if that is
 * false. Otherwise it fills the portrait slots and hides the battle panel for duration seconds
 * before showing it again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle.UI
{
  public class UISpecialIntro : MonoBehaviour
  {
    public Image[] unitPortraitImages;
    public Image[] backgroundImages;

    public float duration = 2f;
    public float predelay = 1f;

    /// <summary>
    /// This is predelay plus duration. With the defaults it is 1 + 2 = 3 seconds.
    /// </summary>
    public float TotalDuration
    {
      get
      {
        return predelay + duration;
      }
    }

    public void Trigger()
    {
      gameObject.SetActive(true);
      StartCoroutine(ShowIntroCO());
    }

    /// <summary>
    /// Training matches never show the intro, and the config flag forces it. Otherwise the
    /// collection item must be unlocked and not unknown.
    /// </summary>
    public bool CanPerformSpecialintro()
    {
      if (Singleton<DataManager>.I.matchManager.MatchConfig.MatchType == MatchType.Training)
      {
        return false;
      }

      if (ConfigManager.BattleConfig.forceSpecialIntroUnlocked)
      {
        return true;
      }

      var item = Singleton<DataManager>.I.collectionManager.GetItem("BattleAudioandVisualEffect");
      var itemUnlocked = Singleton<DataManager>.I.unlockManager.IsUnlocked(item) && !item.IsUnknown;

      return itemUnlocked;
    }

    public IEnumerator ShowIntroCO()
    {
      var battleManagerView = BattleManagerView.I;

      if (!CanPerformSpecialintro())
      {
        gameObject.SetActive(false);
        yield break;
      }

      SFXManager.I.PlaySFX("Battle_SpecialIntro");
      // The whole panel object is deactivated, so its Update stops too until it is shown again.
      battleManagerView.uiBattlePanel.gameObject.SetActive(false);

      // Player units fill slots from index 0 and enemies from index 3, so both arrays need 3 plus
      // the enemy count entries. A fourth player unit would be overwritten by the first enemy.
      for (int i = 0; i < battleManagerView.PlayerUnits.Count; i++)
      {
        var unitView = battleManagerView.PlayerUnits[i];
        unitPortraitImages[i].sprite = DataLoader.LoadUnitBattleSprite(unitView.BattleUnit.Key);
        backgroundImages[i].sprite = DataLoader.LoadFocusBackground(unitView.BattleUnit.Element);
        int dy = unitView.BattleUnit.UnitData.ViewData.focus_dy;
        // Each portrait sits at -300 plus the unit's focus_dy, the same offset field the focus
        // banner uses.
        unitPortraitImages[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -300 + dy);
      }

      for (int i = 0; i < battleManagerView.EnemyUnits.Count; i++)
      {
        var unitView = battleManagerView.EnemyUnits[i];
        unitPortraitImages[i + 3].sprite = DataLoader.LoadUnitBattleSprite(unitView.BattleUnit.Key);
        backgroundImages[i + 3].sprite = DataLoader.LoadFocusBackground(unitView.BattleUnit.Element);
        int dy = unitView.BattleUnit.UnitData.ViewData.focus_dy;
        unitPortraitImages[i + 3].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -300 + dy);
      }

      gameObject.SetActive(true);

      GetComponent<Animation>().Play();

      yield return new WaitForSeconds(duration);

      gameObject.SetActive(false);
      battleManagerView.uiBattlePanel.gameObject.SetActive(true);
    }
  }
}

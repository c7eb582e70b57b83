/*
 * Runs the hyperbeast strike as a coroutine. It hides the HUD, then shows a randomly chosen usable
 * hyperbeast with its element background and sound for duration seconds. It then restores the HUD,
 * and only after that does it damage every living enemy.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle.UI
{
  public class UIHyperBeastAttack : MonoBehaviour
  {
    public Image unitPortraitImage;
    public Image backgroundImage;

    bool alreadyPerformed = false;

    public float duration = 4f;

    public bool AlreadyPerformed
    {
      get
      {
        return alreadyPerformed;
      }
    }

    public IEnumerator ShowForTeamCO(BattleTeam team)
    {
      // This is set at the start, so AlreadyPerformed is already true while the animation plays.
      alreadyPerformed = true;
      BattleManagerView.I.uiBattlePanel.ShowUIForHyperBeast(false);

      var usableHyperbeasts = BattleManagerView.I.GetUsableHyperbeasts().ToList();
      var chosenHyperbeast = usableHyperbeasts.ChooseOneRandomly();
      // The sprite key is the entry key with "HyperbeastPower" removed. The same "element" string
      // sets the parsed Element, the background and the sound name.
      string key = chosenHyperbeast.key.Replace("HyperbeastPower", string.Empty);
      unitPortraitImage.sprite = DataLoader.LoadHiRezCollectionSprite(key);
      // Enum.Parse throws if the string is not an Element name.
      var hyperbeastElement = (Element)System.Enum.Parse(typeof(Element), chosenHyperbeast.Get("element"));
      backgroundImage.sprite = DataLoader.LoadFocusBackground(hyperbeastElement);

      GetComponent<Animation>().Play();

      SFXManager.I.PlaySFX("Hyperbeast_" + chosenHyperbeast.Get("element"));

      yield return new WaitForSeconds(duration);

      gameObject.SetActive(false);
      BattleManagerView.I.uiBattlePanel.ShowUIForHyperBeast(true);



      foreach (var item in BattleManager.I.EnemyBattleTeam.Units)
      {
        if (!item.IsDead)
        {
          var dmgValue = BattleFormulas.HyperbeastAttackDamageTo(item, hyperbeastElement);
          // The attacker is passed as null because no unit deals this damage.
          item.ReceiveDamage(null, dmgValue, BattleActionType.HyperBeastAttack, ElementalAttackType.None, false);
        }
      }
    }
  }
}

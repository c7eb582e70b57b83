using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle.UI
{
  /// <summary>
  /// Shows what the AI is thinking for one unit: its team's AITeam status text, every frame, while
  /// the battle config's aiVerbose is on. Units of a team without AI show nothing.
  /// </summary>
  public class UIAIDebugText : MonoBehaviour
  {
    public Text textUI;

    BattleUnit battleUnit;

    public void SetUnit(BattleUnit battleUnit)
    {
      this.battleUnit = battleUnit;
      UpdateText();
    }

    void Update()
    {
      UpdateText();
    }

    void UpdateText()
    {
      if (battleUnit == null || battleUnit.BattleTeam.AITeam == null || !ConfigManager.BattleConfig.aiVerbose)
      {
        textUI.text = string.Empty;
        return;
      }

      textUI.text = battleUnit.BattleTeam.AITeam.GetStatusText(battleUnit);
    }
  }
}

using UnityEngine;

namespace RenraVio.Battle.UI
{
  /// <summary>
  /// Sits on the damage text and holds secondColor, which the damage text sets by how hard the
  /// hit was.
  /// </summary>
  public class GradientColor : MonoBehaviour
  {
    public Color secondColor = Color.white;
  }
}

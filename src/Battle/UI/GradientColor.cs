using UnityEngine;

namespace RenraVio.Battle.UI
{
	/// <summary>
	/// Sits on a Text and shades it from the text's own colour at the top to secondColor at the
	/// bottom. The damage text sets secondColor by how hard the hit was.
	/// </summary>
	public class GradientColor : MonoBehaviour
	{
		public Color secondColor = Color.white;
	}
}

/*
 * Editor preview: whenever inspector values change, loads the battle sprite for the configured key
 * from the path DataLoader uses and applies the view scale.
 */
using UnityEngine;
using RenraVio;

namespace RenraVio.Battle
{

public class DebugBattleUnitView : MonoBehaviour 
{
	public UnitConfigData configData;
    public GameObject unitImageGo;

	private void OnValidate()
	{
		if (configData == null)
			return;

		GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<Sprite>("Textures/Characters/" + configData.Key.ToUpper() + "_battle");
        unitImageGo.transform.localScale = Vector3.one * configData.unitViewData.scale;
    }
}

}

/*
 * Places an object at the point where camera3D sees a world position, but in the orthographic
 * camera's space, and scales it by its height on screen.
 */
using RenraVio;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle
{
[ExecuteInEditMode]
public class SplatBillboard : MonoBehaviour 
{
	public static float depthScaleFactor = 1500;

	public Transform onWorldPivot;

    private void Update()
    {
		if (!onWorldPivot)
		{
			return;
		}
		if (MonoSingleton<BattlePositioner>.I == null)
			return;

        transform.forward = MonoSingleton<BattlePositioner>.I.cameraOrtho.transform.forward;
        SplatOnPos(onWorldPivot.transform.position);
    }

    public void SplatOnPos(Vector3 worldPos)
    {
        var camera3DScreenPos = MonoSingleton<BattlePositioner>.I.camera3D.WorldToScreenPoint(worldPos);
        // The world z serves as the orthographic unprojection depth.
        camera3DScreenPos.z = worldPos.z;
        var worldSlotPos = MonoSingleton<BattlePositioner>.I.cameraOrtho.ScreenToWorldPoint(camera3DScreenPos);

        Debug.DrawLine(MonoSingleton<BattlePositioner>.I.camera3D.transform.position, worldPos, Color.blue);
        Debug.DrawLine(MonoSingleton<BattlePositioner>.I.cameraOrtho.transform.position, worldSlotPos, Color.green);

        transform.position = worldSlotPos;

        var screenPos = MonoSingleton<BattlePositioner>.I.cameraOrtho.WorldToScreenPoint(transform.position);
        // Lower on screen means larger. Example: height 1080 and screen y 340 give 1 + 200/1500 ≈
        // 1.13; y 740 gives ≈ 0.87.
        transform.localScale = Vector3.one * (1 + (-(screenPos.y - Screen.height / 2f) * (1f / depthScaleFactor)));
    }


}

}

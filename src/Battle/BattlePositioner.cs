/*
 * Computes, for each arena slot, the world points a unit moves to for melee, ranged and back
 * placement, and maps screen points onto a fixed-depth plane. CreatePivots first measures how far
 * each of the three editor-placed markers sits from the example slot, in camera3D screen pixels
 * along x. Then, for each slot, it shifts that slot's screen position by each distance, unprojects
 * the result with camera3D and pulls it toward the camera. Each result is kept as a child
 * transform that the Get*Pivot accessors return by slot position.
 */
using RenraVio;
using UnityEngine;

namespace RenraVio.Battle
{
public class BattlePositioner : MonoSingleton<BattlePositioner>
{
	/// <summary>
	/// Depth in world units from Camera.main at which ScreenToPlane unprojects; it is static, so
	/// all instances share it.
	/// </summary>
	public static float distanceToCamera = 4f;

	public Transform battleTargetExampleSlotTr;
	public Transform battleMeeleePivotTr;
	public Transform battleRangedPivotTr;
	public Transform battleBackPivotTr;

	public Camera camera3D;
	public Camera cameraOrtho;

	/// <summary>
	/// Screen-space x offsets in pixels, filled by CreatePivots; a value is positive when its
	/// marker sits left of the example slot on screen.
	/// </summary>
	public float meleeAttackScreenDistance;
	public float rangedAttackScreenDistance;
	public float backAttackScreenDistance;

	/// <summary>
	/// Six entries each, filled in the order of the view's Slots array; an index of 6 or more
	/// throws, as does a slot count above 6.
	/// </summary>
	private Transform[] meleePivots = new Transform[6];
	private Transform[] rangedPivots = new Transform[6];
	private Transform[] backPivots = new Transform[6];


	/// <summary>
	/// The marker transform is used as scratch: it is moved to the result and left there.
	/// WorldToScreenPoint keeps the target's camera depth in z, so the point lands at that depth
	/// and is then moved 2 world units toward camera3D. Example: target at screen x 500, distance
	/// 120, direction -1 gives x 620; direction 1 gives 380.
	/// </summary>
	public Vector3 GetMeleePositionFrom(Transform targetTr, int direction)
	{
		var targetScreenPos = camera3D.WorldToScreenPoint(targetTr.position);
		PlaceMarkerAtScreenPos(battleMeeleePivotTr, targetScreenPos + Vector3.left * meleeAttackScreenDistance * direction);
		battleMeeleePivotTr.position += (camera3D.transform.position - battleMeeleePivotTr.position).normalized * 2;
		return battleMeeleePivotTr.position;
	}

	/// <summary>
	/// Same steps as the melee version, using the ranged marker and distance.
	/// </summary>
	public Vector3 GetRangedPositionFrom(Transform targetTr, int direction)
	{
		var targetScreenPos = camera3D.WorldToScreenPoint(targetTr.position);
		PlaceMarkerAtScreenPos(battleRangedPivotTr, targetScreenPos + Vector3.left * rangedAttackScreenDistance * direction);
		battleRangedPivotTr.position += (camera3D.transform.position - battleRangedPivotTr.position).normalized * 2;
		return battleRangedPivotTr.position;
	}

    /// <summary>
    /// Same steps again, for the back marker.
    /// </summary>
    public Vector3 GetBackPositionFrom(Transform targetTr, int direction)
    {
        var targetScreenPos = camera3D.WorldToScreenPoint(targetTr.position);
        PlaceMarkerAtScreenPos(battleBackPivotTr, targetScreenPos + Vector3.left * backAttackScreenDistance * direction);
        battleBackPivotTr.position += (camera3D.transform.position - battleBackPivotTr.position).normalized * 2;
        return battleBackPivotTr.position;
    }

    private void PlaceMarkerAtScreenPos(Transform markerTr, Vector3 screenPos)
	{
		markerTr.position = camera3D.ScreenToWorldPoint(screenPos);
	}

	/// <summary>
	/// Uses Camera.main rather than camera3D: projects a world point to the screen, then back out
	/// at distanceToCamera depth.
	/// </summary>
	public static Vector3 WorldToPlane(Vector3 p)
	{
		var screenPoint = Camera.main.WorldToScreenPoint(p);
		return ScreenToPlane(screenPoint);
	}

	public static Vector3 ScreenToPlane(Vector3 p)
	{
		// Overwriting z fixes the unprojection depth, so every screen point lands on one plane, 4
		// units in front by default.
		p.z = distanceToCamera;
		return Camera.main.ScreenToWorldPoint(p);
	}

	public Transform GetRangedPivot(int i)
	{
		return rangedPivots[i];
	}

	public Transform GetMeleePivot(int i)
	{
		return meleePivots[i];
	}

    public Transform GetBackPivot(int i)
    {
        return backPivots[i];
    }

    /// <summary>
    /// Needs the markers placed and BattleManagerView's slots ready. The three distances are
    /// measured before the loop because each Get*PositionFrom call moves its marker; measuring
    /// afterwards would read the moved positions.
    /// </summary>
    public void CreatePivots()
	{
		var slotSourcePos = battleTargetExampleSlotTr.position;
		meleeAttackScreenDistance = (camera3D.WorldToScreenPoint(slotSourcePos) - camera3D.WorldToScreenPoint(battleMeeleePivotTr.position)).x;
		rangedAttackScreenDistance = (camera3D.WorldToScreenPoint(slotSourcePos) - camera3D.WorldToScreenPoint(battleRangedPivotTr.position)).x;
        backAttackScreenDistance = (camera3D.WorldToScreenPoint(slotSourcePos) - camera3D.WorldToScreenPoint(battleBackPivotTr.position)).x;
        var slots = MonoSingleton<BattleManagerView>.I.Slots;

		for (int i = 0; i < slots.Length; i++)
		{
			var slot = slots[i];
			// Left slots get -1 so the screen offset points the other way; every other position
			// gets 1.
			var direction = slot.position == BattlePosition.Left ? -1 : 1;
			var meleePivotTr = new GameObject("Melee").transform;
			meleePivotTr.transform.position = GetMeleePositionFrom(slot.transform, direction);
			meleePivots[i] = meleePivotTr;
			meleePivotTr.name = "Melee_" + i;
			// SetParent keeps the world position that was just set.
			meleePivotTr.transform.SetParent(transform);

			var rangedPivotTr = new GameObject("Ranged").transform;
			rangedPivotTr.transform.position = GetRangedPositionFrom(slot.transform, direction);
			rangedPivots[i] = rangedPivotTr;
			rangedPivotTr.name = "Ranged_" + i;
			rangedPivotTr.transform.SetParent(transform);

            var backPivotTr = new GameObject("Back").transform;
            backPivotTr.transform.position = GetBackPositionFrom(slot.transform, direction);
            backPivots[i] = backPivotTr;
            backPivotTr.name = "Back_" + i;
            backPivotTr.transform.SetParent(transform);
        }
	}
}

}

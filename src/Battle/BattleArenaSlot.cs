/*
 * Marks an arena position; SideSlotIndex folds indices 3–5 onto 0–2.
 */
using UnityEngine;

namespace RenraVio.Battle
{
	public class BattleArenaSlot: MonoBehaviour
    {
		public int slotIndex;
		public BattlePosition position;

		public int SideSlotIndex => slotIndex % 3;
	}
}

/*
 * Picks the arena look from the element of one randomly chosen enemy unit, then applies that
 * arena's ground material and sky texture offset. Neutral, Dark, Light and NONE go straight to the
 * Neutral arena, and other elements fall back to Neutral when their arena collection item is not
 * unlocked.
 */
using RenraVio.Battle.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RenraVio.Battle
{
	[System.Serializable]
	public class BattleArenaData
	{
		public float skyOffset;
		public Material groundMaterial;
		public Element element;
	}

	public class BattleArena : MonoBehaviour
	{
		public MeshRenderer skyMR;
		public MeshRenderer groundMR;
		public List<BattleArenaData> arenaDatas = new List<BattleArenaData>();

		public void SelectArena(TeamData enemyTeamData)
        {
			var element = enemyTeamData.Units.ToList().ChooseOneRandomly().Element;
			SelectArena(element);
		}

		void SelectArena(Element element)
		{
            if (element == Element.Neutral || element == Element.Dark || element == Element.Light || element == Element.NONE)
            {
                element = Element.Neutral;
            } else
            {
                var arenaItems = DataManager.I.collectionManager.GetItemsWithLabelValue("type", "Arena");
                var thisElementArena = arenaItems.FirstOrDefault(x => x.Match("element", element.ToString()));
                if (!DataManager.I.unlockManager.IsUnlocked(thisElementArena))
				{
                    element = Element.Neutral;
                }
            }

			// First throws when no entry has the element, so arenaDatas needs a Neutral entry and
			// one for each element that can reach here.
			var arenaData = arenaDatas.First(x => x.element == element);
			ShowArena(arenaData);
		}

		void ShowArena(BattleArenaData arena)
		{
			Debug.Log("Showing arena: " + arena.element);
			groundMR.material = arena.groundMaterial;
			skyMR.material.SetTextureOffset("_MainTex", new Vector2(0.5f, arena.skyOffset));
		}
	}
}

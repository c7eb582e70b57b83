/*
 * Moves the detail screen to the next or previous visible item that shares the current item's
 * "type" value. OnTrigger picks the neighbour and stores it in UISession straight away. It then
 * hides both arrow images and plays a slide. WaitForRefreshCO closes tooltips for about half a
 * second before RefreshData redraws the screen and shows the arrows again. waitForActionEnd blocks
 * further presses in the meantime.
 */
using UnityEngine;
using System.Linq;

namespace RenraVio.UI
{
	public class UICollectionNavigationButton : UIButton
	{
		public UICollectionItemData itemData;
		public Direction direction = Direction.Next;
		public AnimationClip slideLeft;
		public AnimationClip slideRight;
		public Animation slideAnimation;
		public GameObject buttonL;
		public GameObject buttonR;

		bool waitForActionEnd;

		public enum Direction
		{
			Next,
			Previous
		}

		/// <summary>
		/// A slide cut short when the screen closes never reaches RefreshData, so it runs here when
		/// the screen comes back.
		/// </summary>
		void OnEnable()
		{
			// A slide cut short by closing the screen never reached RefreshData; it runs on return.
			if(waitForActionEnd) RefreshData();
		}

		protected override void OnTrigger()
		{
			if(waitForActionEnd) return;
			waitForActionEnd = true;

			string label = "type"; //da prendere dal collectionItem corrente (Selmebex o Super)
			string currentCollectionTypeFilter = UISession.I.currentSelectedItem.Get(label); //Selmebex o Super
			var itemsWithLabelValueSameAsHeader = Singleton<DataManager>.I.collectionManager.GetItemsWithLabelValue(label, currentCollectionTypeFilter);

			// NOTE: It is important we call .ToList() on our enumerable to evaluate it
			var collectionItemsToCycle = itemsWithLabelValueSameAsHeader.Where(x => x.IsVisible).ToList();

			int currentsSelectedItemIndex = collectionItemsToCycle.FindIndex(item => item == UISession.I.currentSelectedItem);
			CollectionItem nextItemData = direction == Direction.Next
				? collectionItemsToCycle.Next(currentsSelectedItemIndex)
				: collectionItemsToCycle.Previous(currentsSelectedItemIndex);

			// The selection changes before the slide plays, while the screen still shows the old
			// item until RefreshData runs.
			UISession.I.currentSelectedItem = nextItemData;

			buttonL.GetComponent<UnityEngine.UI.Image>().enabled = false;
			buttonR.GetComponent<UnityEngine.UI.Image>().enabled = false;
			
			if(direction == Direction.Next) {
				slideAnimation.clip = slideRight;
			} else {
				slideAnimation.clip = slideLeft;
			}
			
			slideAnimation.Play();

			StartCoroutine(WaitForRefreshCO());
		}

		System.Collections.IEnumerator WaitForRefreshCO() {
			float t = 0f;

			// The wait adds up Time.deltaTime, so at 60 fps about 30 frames pass before the
			// refresh.
			while(t < 0.5f) {
				UIHintButton.ForceCloseAllTooltips();
				t += Time.deltaTime;
				yield return null;
			}

			RefreshData();
		}

		void RefreshData()
		{
			itemData.RefreshData();
			waitForActionEnd = false;

			buttonL.GetComponent<UnityEngine.UI.Image>().enabled = true;
			buttonR.GetComponent<UnityEngine.UI.Image>().enabled = true;

		}

		public void ForceOnTrigger()
		{
			OnTrigger();
		}

	}
}

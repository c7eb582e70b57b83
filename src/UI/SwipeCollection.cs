/*
 * Sends left and right swipes from the SwipeDetector on this object to the first and second child
 * navigation button, in hierarchy order, found in Start.
 */
using UnityEngine;


namespace RenraVio.UI
{
	public class SwipeCollection : MonoBehaviour
	{
		UICollectionNavigationButton[] buttons = new UICollectionNavigationButton[2];
		
		void Start()
		{
			GetComponent<SwipeDetector>().OnSwipe += SwipeDetector_OnSwipe;
			buttons = GetComponentsInChildren<UICollectionNavigationButton>();
		}
		
		void SwipeDetector_OnSwipe( SwipeData data )
		{
			if(data.Direction == SwipeDirection.Left)
			{
				// A swipe is dropped while its button is mid-slide, disabled or not interactable,
				// as a tap on that button would be.
				if(buttons[0].IsPerforming || buttons[0].isEnabled == false || buttons[0].button.interactable == false) return;
				buttons[0].ForceOnTrigger();
				return;
			}
			
			if(data.Direction == SwipeDirection.Right)
			{
				if(buttons[1].IsPerforming || buttons[1].isEnabled == false || buttons[1].button.interactable == false) return;
				buttons[1].ForceOnTrigger();
				return;
			}
		}
	}
}

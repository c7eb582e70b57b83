using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RenraVio.UI
{
	public enum SwipeDirection
	{
		Left,
		Right
	}

	public class SwipeData
	{
		public SwipeDirection Direction;
	}

	/// <summary>
	/// Reads a press and release on its object as a swipe when the pointer travelled sideways
	/// further than the event system's drag threshold. Moving left gives Left, right gives Right.
	/// </summary>
	public class SwipeDetector : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>
		/// Set while a button is held, so a press on a button is never read as a swipe.
		/// </summary>
		public static bool detectorDisabled;

		public event Action<SwipeData> OnSwipe;

		Vector2 downPosition;

		public void OnPointerDown(PointerEventData eventData)
		{
			downPosition = eventData.position;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (detectorDisabled)
			{
				return;
			}

			float horizontalTravel = eventData.position.x - downPosition.x;
			if (Mathf.Abs(horizontalTravel) <= EventSystem.current.pixelDragThreshold)
			{
				return;
			}

			OnSwipe.Trigger(new SwipeData
			{
				Direction = horizontalTravel < 0 ? SwipeDirection.Left : SwipeDirection.Right
			});
		}
	}
}

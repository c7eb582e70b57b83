// Stand-in for the engine's pointer events: the host's click or drag on an object reaches the
// pointer handlers of that object, or of its nearest ancestor that has one.
using System;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

	public class EventSystem : MonoBehaviour
	{
		public int pixelDragThreshold = 10;

		public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }

		/// <summary>Pointer down, up and click on the object, as a tap on the screen gives them.</summary>
		public static void Click(GameObject target)
		{
			Press(target, Vector2.zero, Vector2.zero, true);
		}

		/// <summary>Pointer down at one point and up at another; a drag past the threshold is no click.</summary>
		public static void Drag(GameObject target, Vector2 from, Vector2 to)
		{
			var system = current;
			float threshold = system != null ? system.pixelDragThreshold : 10;
			Press(target, from, to, (to - from).magnitude <= threshold);
		}

		static void Press(GameObject target, Vector2 from, Vector2 to, bool click)
		{
			if (target == null || !target.activeInHierarchy) return;
			var data = new PointerEventData { position = from };
			Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
			Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			data.position = to;
			Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
			if (click) Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
			Execute<IPointerExitHandler>(target, h => h.OnPointerExit(data));
			Input.SimulateMouseButtonUp(0);
		}

		static void Execute<T>(GameObject target, Action<T> call)
		{
			for (Transform t = target.transform; t != null; t = t.parent)
			{
				var handlers = t.gameObject.GetComponents<T>().Where(h => ((Behaviour)(object)h).isActiveAndEnabled).ToList();
				if (handlers.Count == 0) continue;
				foreach (var h in handlers)
				{
					try { call(h); }
					catch (Exception e) { Debug.LogException(e); }
				}
				return;
			}
		}
	}
}

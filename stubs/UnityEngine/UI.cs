// Stand-in for the engine's user interface components: they keep their state (texts, images,
// colours, values) and a button answers the host's click; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize = 14;
		TextGenerator generator;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public TextGenerator cachedTextGenerator { get { return generator ?? (generator = new TextGenerator()); } }

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			return new TextGenerationSettings { generationExtents = extents, fontSize = fontSize };
		}
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		/// <summary>
		/// An empty body in this stub, while Unity's SetNativeSize resizes the RectTransform to the
		/// sprite's pixel size.
		/// </summary>
		public void SetNativeSize() { }
	}

	[Serializable]
	public struct SpriteState
	{
		public Sprite pressedSprite;
		public Sprite disabledSprite;
	}

	public class Selectable : MonoBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Image m_TargetImage;
		[SerializeField] SpriteState m_SpriteState;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Image image { get { return m_TargetImage; } set { m_TargetImage = value; } }
		public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }
	}

	/// <summary>A click invokes onClick while the button is active, enabled and interactable.</summary>
	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } }

		public void OnPointerClick(PointerEventData eventData)
		{
			// This stub ignores eventData and answers any pointer button, while Unity's Button
			// only reacts to the left one.
			if (isActiveAndEnabled && interactable) m_OnClick.Invoke();
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (m_Text == value) return;
				m_Text = value;
				m_OnValueChanged.Invoke(value);
			}
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public float scrollSensitivity = 1f;
		public Vector2 normalizedPosition;
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;
		[SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } }

		public float value
		{
			get { return m_Value; }
			set
			{
				value = Mathf.Clamp01(value);
				if (m_Value == value) return;
				m_Value = value;
				m_OnValueChanged.Invoke(value);
			}
		}
	}

	public class HorizontalLayoutGroup : MonoBehaviour
	{
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// This stub does nothing here, while Unity lays out everything under layoutRoot at once.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}

// Stand-in for the engine's UI, which keeps its values and draws nothing: Canvas and CanvasGroup, and in
// UnityEngine.UI Text, Image, RawImage, Outline, Shadow, ScrollRect and Button (onClick listeners are called by
// Invoke, whatever interactable says). UnityEvent and UnityAction are in UnityEngine.Events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>
	/// Canvas and CanvasGroup are empty here, so they have none of the engine's members, such as a
	/// canvas's renderMode or a group's alpha.
	/// </summary>
	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Behaviour
	{
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;

		public Color color { get { return m_Color; } set { m_Color = value; } }
		public Material material { get { return m_Material; } set { m_Material = value; } }

		public RectTransform rectTransform
		{
			get
			{
				RectTransform rt = transform as RectTransform;
				// Without a RectTransform, this stub adds one on first access; in the engine a
				// Graphic requires a RectTransform, so one is already there.
				return (object)rt != null ? rt : gameObject.AddComponent<RectTransform>();
			}
		}
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize = 14;

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp(value, 0f, 1f); } }
	}

	public class RawImage : Graphic
	{
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
	}

	public class Shadow : MonoBehaviour
	{
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
	}

	public class Outline : Shadow
	{
	}

	public class ScrollRect : MonoBehaviour
	{
		[SerializeField] float m_VerticalNormalizedPosition = 1f;

		public float verticalNormalizedPosition { get { return m_VerticalNormalizedPosition; } set { m_VerticalNormalizedPosition = Mathf.Clamp(value, 0f, 1f); } }
	}

	public class Selectable : MonoBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray()) call();
		}

		// For Instantiate: a listener whose target is an engine object inside the copied hierarchy calls the copy.
		internal UnityEvent CopyFor(Dictionary<object, object> map)
		{
			UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
			foreach (UnityAction call in listeners)
			{
				foreach (Delegate d in call.GetInvocationList())
				{
					object target;
					if (d.Target is Object && map.TryGetValue(d.Target, out target))
						copy.listeners.Add((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, d.Method));
					else
						copy.listeners.Add((UnityAction)d);
				}
			}
			return copy;
		}
	}
}

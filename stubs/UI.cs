// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and for
// TextMesh Pro (TMPro), not the real thing: it keeps the state the game sets and calls the listeners;
// it draws nothing and takes no input of its own (the host calls the pointer handlers).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// a listener set on a prefab: copied by Instantiate with its target (and argument) remapped
	[Serializable]
	class PersistentCall
	{
		[SerializeField] internal Object m_Target;
		[SerializeField] internal string m_MethodName;
		[SerializeField] internal Object m_ObjectArgument;
		[SerializeField] internal int m_IntArgument;
		[SerializeField] internal int m_nArgumentMode;   // 0 none (the event's value), 1 object, 2 int
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		// calls target.methodName() on Invoke, or methodName(value) for an event with a value
		public void AddPersistentListener(Object target, string methodName)
		{
			m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });
		}

		// calls target.methodName(argument) on Invoke
		public void AddPersistentListener(Object target, string methodName, Object argument)
		{
			m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_ObjectArgument = argument, m_nArgumentMode = 1 });
		}

		public void AddPersistentListener(Object target, string methodName, int argument)
		{
			m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_IntArgument = argument, m_nArgumentMode = 2 });
		}

		protected void InvokePersistent(object value, bool bHasValue)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				if (call.m_Target == null) continue;
				if (call.m_nArgumentMode == 1)
					Scene.Invoke(call.m_Target, call.m_MethodName, call.m_ObjectArgument, true);
				else if (call.m_nArgumentMode == 2)
					Scene.Invoke(call.m_Target, call.m_MethodName, call.m_IntArgument, true);
				else
					Scene.Invoke(call.m_Target, call.m_MethodName, value, bHasValue);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> m_calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_calls.Add(call); }
		public void RemoveAllListeners() { m_calls.Clear(); }
		public void Invoke()
		{
			InvokePersistent(null, false);
			foreach (UnityAction call in m_calls.ToArray()) call();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
		public void Invoke(T0 arg0)
		{
			InvokePersistent(arg0, true);
			foreach (UnityAction<T0> call in m_calls.ToArray()) call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Unlike Unity, whose UIBehaviour.IsActive is isActiveAndEnabled, this stub checks only
		/// that the object is active in the hierarchy, so a disabled component still counts as
		/// active.
		/// </summary>
		public virtual bool IsActive() { return gameObject.activeInHierarchy; }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
	}

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem) { }
		public Vector2 position { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		protected EventTrigger() { }
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser { }
}

namespace UnityEngine.UI
{
	public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		public void SetNativeSize()
		{
			if (m_Sprite != null) rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
		}
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value; } }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		// a click the host makes: ignored when inactive or not interactable
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// The stub ignores eventData. Unity's Button reacts only to the left mouse button.
			if (IsActive() && interactable) m_OnClick.Invoke();
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		// switches the group's other toggles off
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (GameObject root in Engine.RootObjects)
				foreach (Toggle t in root.GetComponentsInChildren<Toggle>(true))
					if (t != toggle && t.group == this) t.isOn = false;
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }

		// a new value fires onValueChanged; switched on in a group, the group's others go off
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (value && m_Group != null) m_Group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}

		// a click the host makes; a toggle that is on in a group stays on
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !interactable || (m_Group != null && m_IsOn)) return;
			isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// 0 ~ 1; a change fires onValueChanged
		public virtual float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (m_Value == v) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] float m_Value;
		/// <summary>
		/// Unlike Unity's Scrollbar, which fires onValueChanged when its value changes, this stub
		/// has no event and only stores the clamped value.
		/// </summary>
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}

	public class ScrollRect : UIBehaviour
	{
		/// <summary>
		/// This does nothing here. Unity's StopMovement sets the scroll velocity to zero.
		/// </summary>
		public virtual void StopMovement() { }
		protected virtual void LateUpdate() { }
		public virtual void Rebuild(CanvasUpdate executing) { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
	}
}

namespace TMPro
{
	// stand-in for TextMesh Pro's UI text: a text graphic
	public class TextMeshProUGUI : UnityEngine.UI.MaskableGraphic
	{
		[SerializeField] string m_text = "";
		public string text { get { return m_text; } set { m_text = value; } }
	}
}

// Stand-in for the Unity engine: the UI components hold their values; events call their listeners.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		List<UnityAction> _listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { _listeners.Add(call); }
		public void Invoke() { foreach (UnityAction call in _listeners.ToArray()) call(); }
	}
}

namespace UnityEngine.EventSystems
{
	public enum EventHandle { Unused, Used }
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public struct SpriteState
	{
		public Sprite pressedSprite;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public SpriteState spriteState;
		/// <summary>Set by the host while the player holds the button.</summary>
		public bool held;
		protected bool IsPressed() { return held && interactable && enabled; }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class InputField : Selectable
	{
		public Text textComponent;
		string _text = "";
		public string text
		{
			get { return _text; }
			set { _text = value ?? ""; if (textComponent != null) textComponent.text = _text; }
		}
		/// <summary>
		/// Select and ActivateInputField do nothing in this stub, whereas Unity gives the field
		/// keyboard focus.
		/// </summary>
		public void Select() { }
		public void ActivateInputField() { }
	}

	public class Mask : MonoBehaviour { }

	public class CanvasScaler : MonoBehaviour { }
}

// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: it keeps the selected object (at first
// firstSelectedGameObject) and, as the standalone input module does, a new press of the "Horizontal" or
// "Vertical" axis moves the selection from the selected Button to the next (right, down) or previous (left,
// up) interactable Button among its siblings, and the "Submit" button clicks the selected Button.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		private static EventSystem holder;
		private int horizontal, vertical;

		// The first enabled EventSystem on an active object, else one made on first need.
		public static EventSystem current
		{
			get
			{
				foreach (EventSystem system in Object.FindObjectsOfType<EventSystem>())
				{
					if (system.enabled && system.gameObject.activeInHierarchy)
					{
						return system;
					}
				}
				if (holder == null)
				{
					holder = new GameObject("EventSystem").AddComponent<EventSystem>();
				}
				return holder;
			}
		}

		public GameObject firstSelectedGameObject { get; set; }

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected)
		{
			currentSelectedGameObject = selected;
		}

		void Start()
		{
			if (currentSelectedGameObject == null)
			{
				currentSelectedGameObject = firstSelectedGameObject;
			}
		}

		void Update()
		{
			UI.Button button = currentSelectedGameObject != null ? currentSelectedGameObject.GetComponent<UI.Button>() : null;
			int move = System.Math.Sign(Press("Horizontal", ref horizontal) - Press("Vertical", ref vertical));
			if (button != null && move != 0 && button.transform.parent != null)
			{
				var buttons = new List<UI.Button>();
				foreach (Transform sibling in button.transform.parent)
				{
					UI.Button other = sibling.GetComponent<UI.Button>();
					if (other == button || (other != null && other.interactable))
					{
						buttons.Add(other);
					}
				}
				int index = buttons.IndexOf(button) + move;
				if (index >= 0 && index < buttons.Count)
				{
					button = buttons[index];
					currentSelectedGameObject = button.gameObject;
				}
			}
			if (button != null && button.interactable && Input.GetButtonDown("Submit"))
			{
				button.onClick.Invoke();
			}
		}

		// 1 or -1 when the axis is newly pushed that way (the frame before it rested or pointed the other way), else 0.
		private static int Press(string axis, ref int last)
		{
			float value = Input.GetAxisRaw(axis);
			int now = value >= 0.6f ? 1 : value <= -0.6f ? -1 : 0;
			int pressed = now != last ? now : 0;
			last = now;
			return pressed;
		}
	}
}

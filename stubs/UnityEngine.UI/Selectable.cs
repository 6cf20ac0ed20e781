// Stand-in for Unity's UI controls (UnityEngine.UI.Selectable, Button, Slider).
// Nothing is clicked or dragged here: they keep the state the game sets; a click is onClick.Invoke().
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;

		public void Select()
		{
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		private float minimum;
		private float maximum = 1f;
		private float current;

		public float maxValue
		{
			get { return maximum; }
			set { maximum = value; this.value = current; }
		}

		public float value
		{
			get { return current; }
			set { current = value < minimum ? minimum : value > maximum ? maximum : value; }
		}
	}
}

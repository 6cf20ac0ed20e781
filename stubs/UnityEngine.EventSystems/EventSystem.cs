// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: it keeps the selected object and, as the
// standalone input module does, the "Submit" button clicks the selected Button.
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		private static EventSystem holder;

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

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected)
		{
			currentSelectedGameObject = selected;
		}

		void Update()
		{
			UI.Button button = currentSelectedGameObject != null ? currentSelectedGameObject.GetComponent<UI.Button>() : null;
			if (button != null && button.interactable && Input.GetButtonDown("Submit"))
			{
				button.onClick.Invoke();
			}
		}
	}
}

// A stand-in for the Unity engine: the few UI and event types that the game's menus use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectTransform : Component
	{
		public Vector2 sizeDelta;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);

		public void Invoke()
		{
			foreach (UnityAction a in listeners.ToArray()) a();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

		private void OnEnable() => current = this;

		// The input module's part: Submit presses the selected button. Update runs also while time is stopped.
		// As in Unity, an exception from the button's handler is logged and the frame goes on.
		private void Update()
		{
			if (Input.GetButtonDown("Submit") && currentSelectedGameObject != null)
			{
				try
				{
					currentSelectedGameObject.GetComponent<UI.Button>()?.onClick.Invoke();
				}
				catch (System.Exception e)
				{
					System.Console.Error.WriteLine(e);
				}
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public void Select() => EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject);
	}

	public class Button : Selectable
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}
}

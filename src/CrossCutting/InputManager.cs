using UnityEngine;

/// <summary>
/// Reads the player's input from mouse and keyboard or an Xbox controller. The current control scheme is the
/// device that last gave input. While a modal UI is open, gameplay input is blocked (map and interact still work).
/// </summary>
public class InputManager : SingletonComponent<InputManager> {
	public enum ControlScheme {
		MouseAndKeyboard,
		XboxController
	}

	int modalUICount;
	Vector3 lastMousePosition;

	public ControlScheme CurrentControlScheme { get; private set; }

	public bool ModalUIOpen {
		get { return modalUICount > 0; }
	}

	void Update() {
		bool mouseMoved = Input.mousePosition != lastMousePosition;
		lastMousePosition = Input.mousePosition;

		if (mouseMoved || Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0
			|| Input.GetKey(KeyCode.E) || Input.GetKey(KeyCode.M) || Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.Q)
			|| Input.GetMouseButton(0) || Input.GetMouseButton(1)) {
			CurrentControlScheme = ControlScheme.MouseAndKeyboard;
		}
		else if (Input.GetAxisRaw("Joystick Horizontal") != 0 || Input.GetAxisRaw("Joystick Vertical") != 0
			|| Input.GetAxisRaw("Joystick Aim X") != 0 || Input.GetAxisRaw("Joystick Aim Y") != 0
			|| Input.GetKey(KeyCode.JoystickButton0) || Input.GetKey(KeyCode.JoystickButton1) || Input.GetKey(KeyCode.JoystickButton2)
			|| Input.GetKey(KeyCode.JoystickButton3) || Input.GetKey(KeyCode.JoystickButton4) || Input.GetKey(KeyCode.JoystickButton6)) {
			CurrentControlScheme = ControlScheme.XboxController;
		}
	}

	public void PushModalUI() {
		modalUICount++;
	}

	public void PopModalUI() {
		if (modalUICount > 0) {
			modalUICount--;
		}
	}

	public bool GetInteractButtonDown() {
		return Input.GetKeyDown(KeyCode.E) || Input.GetKeyDown(KeyCode.JoystickButton0);
	}

	public bool GetMapButtonDown() {
		return Input.GetKeyDown(KeyCode.M) || Input.GetKeyDown(KeyCode.JoystickButton6);
	}

	public float GetHorizontalMovement() {
		return ModalUIOpen ? 0 : Axis("Horizontal", "Joystick Horizontal");
	}

	public float GetVerticalMovement() {
		return ModalUIOpen ? 0 : Axis("Vertical", "Joystick Vertical");
	}

	public bool GetDodgeButtonDown() {
		return !ModalUIOpen && (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton1));
	}

	public bool GetDashAttackButtonDown() {
		return !ModalUIOpen && (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.JoystickButton2));
	}

	public bool GetStrongAttackButtonDown() {
		return !ModalUIOpen && (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.JoystickButton3));
	}

	public bool GetHealButtonDown() {
		return !ModalUIOpen && (Input.GetKeyDown(KeyCode.Q) || Input.GetKeyDown(KeyCode.JoystickButton4));
	}

	/// <summary>
	/// Mouse: the point under the mouse on the horizontal plane through the player.
	/// Controller: the player's position offset by the aim stick.
	/// </summary>
	public Vector3 GetAimPosition(Vector3 playerPosition) {
		if (ModalUIOpen) {
			return playerPosition;
		}
		if (CurrentControlScheme == ControlScheme.XboxController) {
			return playerPosition + new Vector3(Input.GetAxis("Joystick Aim X"), 0, Input.GetAxis("Joystick Aim Y"));
		}
		Camera camera = Camera.main;
		if (camera == null) {
			return playerPosition;
		}
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		float distance;
		if (new Plane(Vector3.up, playerPosition).Raycast(ray, out distance)) {
			return ray.GetPoint(distance);
		}
		return playerPosition;
	}

	// The keyboard axis, or the controller's when the keyboard gives none.
	float Axis(string keyboardAxis, string controllerAxis) {
		float value = Input.GetAxis(keyboardAxis);
		return value != 0 ? value : Input.GetAxis(controllerAxis);
	}
}

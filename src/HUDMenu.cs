using UnityEngine;

/// <summary>
/// Debug menu (debug builds only): a window with a toggle per HUD component; switching one on
/// creates its prefab under the menu, switching it off destroys it. Widgets scale their GUI by
/// ratioX/ratioY, the screen size over the reference resolution.
/// </summary>
public class HUDMenu : MonoBehaviour {
	private const float ReferenceWidth = 1920f;
	private const float ReferenceHeight = 1080f;

	public static float ratioX = 1f;
	public static float ratioY = 1f;

	public GUISkin menuSkin;
	public HUDComponents[] components = new HUDComponents[0];

	private Transform[] _instances;
	private Rect _windowRect = new Rect(10, 10, 250, 300);

	private void Awake() {
		DontDestroyOnLoad(gameObject);
		if (!Debug.isDebugBuild) {
			gameObject.SetActive(false);
			return;
		}
		_instances = new Transform[components.Length];
		UpdateRatio();
		for (int i = 0; i < components.Length; i++) {
			Apply(i);
		}
	}

	/// <summary>
	/// A size in reference pixels in screen pixels.
	/// </summary>
	public int Scale(int size) {
		return (int)(size * Mathf.Min(ratioX, ratioY));
	}

	private void UpdateRatio() {
		ratioX = Screen.width / ReferenceWidth;
		ratioY = Screen.height / ReferenceHeight;
	}

	private void OnGUI() {
		UpdateRatio();
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(ratioX, ratioY, 1));
		_windowRect = GUILayout.Window(0, _windowRect, DoMenuWindow, "HUD", menuSkin.window);
	}

	private void DoMenuWindow(int windowID) {
		for (int i = 0; i < components.Length; i++) {
			var isActive = GUILayout.Toggle(components[i].isActive, components[i].button_name, menuSkin.toggle);
			if (isActive != components[i].isActive) {
				components[i].isActive = isActive;
				Apply(i);
			}
		}
		GUI.DragWindow();
	}

	private void Apply(int index) {
		if (components[index].isActive && _instances[index] == null) {
			_instances[index] = Instantiate(components[index].prefab, transform);
		}
		else if (!components[index].isActive && _instances[index] != null) {
			Destroy(_instances[index].gameObject);
		}
	}
}

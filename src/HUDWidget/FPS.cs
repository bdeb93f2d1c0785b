/*
 * Shows a small draggable window with the frame rate averaged over half-second intervals. Update
 * adds each frame's time-scaled rate to accum and counts frames. A coroutine started in Init turns
 * these into label text and color and resets them, while OnGUI draws the window scaled by
 * HUDMenu's ratios with HUDMenu's skin.
 */
using UnityEngine;
using System.Collections;

namespace HUDWidget
{
	public class FPS : MonoBehaviour
	{
		private Rect windowRect = new Rect(140, 10, 100, 55);

		private bool updateColor = true;

		private float frequency = 0.5f;

		private float accum = 0;
		private int frames = 0;

		private GUIStyle labelStyle;
		private Rect labelRect;
		private Rect dragRect;
		private Color color = Color.white;
		private string sFPS = string.Empty;

		private HUDMenu hudMenu;

		private void Awake()
		{
			DontDestroyOnLoad(this.gameObject); 
			if (!Debug.isDebugBuild)
				this.gameObject.SetActive(false);

			Init();
		}

		private void Init()
		{
			hudMenu = FindObjectOfType<HUDMenu>();
			labelRect = new Rect(0, 5, windowRect.width, windowRect.height);
			dragRect = new Rect(0, 0, Screen.width, Screen.height);
			StartCoroutine (UpdateCoroutine());
		}

		private IEnumerator UpdateCoroutine()
		{
			while (true)
			{
				// At 60 fps with timeScale 1, each of 30 frames adds 60, so 1800 / 30 gives 60;
				// Clamp(1, 0, 10) is 1, giving format f1 and the text 60.0.
				float fps = accum / frames;
				sFPS = fps.ToString("f"+Mathf.Clamp(1, 0, 10));
				
				// A rate of 30 or more is green, above 10 is red, and anything lower is yellow.
				color = (fps >= 30) ? Color.green : ((fps > 10) ? Color.red : Color.yellow); 
				
				accum = 0;
				frames = 0;
				
				yield return new WaitForSeconds(frequency);
			}
		}

		private void Update()
		{
			accum += Time.timeScale / Time.deltaTime;
			++frames;
		}

		private void OnGUI()
		{
			GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(HUDMenu.ratioX, HUDMenu.ratioY, 1));

			// Built lazily here because GUI.skin can only be read during GUI calls.
			if (labelStyle == null)
			{
				labelStyle = new GUIStyle(GUI.skin.label);
				labelStyle.normal.textColor = Color.white;
				labelStyle.alignment = TextAnchor.MiddleCenter;
				labelStyle.fontSize = hudMenu.Scale(50);
			}					           

			windowRect = GUI.Window(1, windowRect, DoMyWindow, "FPS", hudMenu.menuSkin.window);
			
			labelStyle.normal.textColor = (updateColor) ? color : Color.white;
		}
		
		private void DoMyWindow(int windowID){			
			GUI.Label (labelRect, sFPS, labelStyle);
			GUI.DragWindow(dragRect);
		}
	}
}

/*
 * Shows a draggable window with the managed heap size, refreshed every half second by a coroutine
 * and drawn through HUDMenu's scale ratios and skin.
 */
using UnityEngine;
using System;
using System.Collections;

namespace HUDWidget
{

	public class Heap : MonoBehaviour
	{
		private Rect windowRect = new Rect(260, 10, 100, 55);

		private float frequency = 0.5f;

		private GUIStyle labelStyle;
		private Rect heapLabelRect;
		private Rect dragRect;
		private string sHeap = string.Empty;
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
			heapLabelRect = new Rect(0, 5, windowRect.width, windowRect.height);
			dragRect = new Rect(0, 0, Screen.width, Screen.height);
			StartCoroutine(UpdateCoroutine());
		}

		private IEnumerator UpdateCoroutine()
		{
			while (true)
			{
				// GetTotalMemory(false) reads the size without forcing a collection; dividing by
				// 1024 twice gives megabytes, and Clamp(3, 0, 10) gives format f3, so 5,242,880
				// bytes shows as 5.000Mb.
				sHeap = ((GC.GetTotalMemory(false) / 1024f / 1024f).ToString("f"+Mathf.Clamp(3, 0, 10))+"Mb");
				yield return new WaitForSeconds(frequency);
			}
		}

		private void Update()
		{
		}

		private void OnGUI()
		{
			GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(HUDMenu.ratioX, HUDMenu.ratioY, 1));

			// Built lazily inside OnGUI because GUI.skin can only be read during GUI calls.
			if (labelStyle == null)
			{
				labelStyle = new GUIStyle(GUI.skin.label);
				labelStyle.normal.textColor = Color.white;
				labelStyle.alignment = TextAnchor.MiddleCenter;
				labelStyle.fontSize = hudMenu.Scale(50);
			}					           
			
			windowRect = GUI.Window(2, windowRect, DoMyWindow, "HEAP", hudMenu.menuSkin.window);
		}
		
		private void DoMyWindow(int windowID)
		{			
			GUI.Label (heapLabelRect, sHeap, labelStyle);
			GUI.DragWindow(dragRect);
		}
	}
}

/*
 * Draws an in-game debug console window with Unity's immediate-mode GUI that lists every message
 * received through Application.logMessageReceived, colored by log type, with stack traces for
 * errors and exceptions. ConsoleLog appends to logResults while the component is enabled. Each
 * OnGUI pass calls ListenCopyEvent, lays out ConsoleWindow, and can clamp the returned rectangle
 * to the screen. The window has minimized, normal and full-screen states, kept in _isMinimize,
 * isFullScreen and consoleRect, plus a settings page switched by isSettingsRun. A quick double tap
 * inside the window enables a one-shot Copy button that sends all messages to the Android
 * clipboard.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;

namespace HUDWidget
{
	public class Console : MonoBehaviour
	{
		private const float version = 0.02f;
		private HUDMenu hudMenu;

		// ************************************************
		// Editor Option
		// ************************************************
		public enum Anchor
		{
			Top, 
			TopLeft, 
			TopRight,
			Left, 
			Right,
			Center, 
			BottomLeft, 
			Bottom, 
			BottomRight 
		}

		/// <summary>
		/// Screen edge or corner AlignmentAnchor uses to place the window at start and when it is
		/// restored from minimized.
		/// </summary>
		public Anchor anchor;
		/// <summary>
		/// Size of the normal window; minSize is read only in Init, as the starting size when
		/// minimizeOnStart is set.
		/// </summary>
		public Vector2 winSize = Vector2.zero;
		public Vector2 minSize = Vector2.zero;
		public bool minimizeOnStart = false;
		/// <summary>
		/// When true, OnGUI passes the window rectangle through ClampByRect every frame, so
		/// dragging cannot push it off screen.
		/// </summary>
		public bool limitMoveByScreen = true;
		
		/// <summary>
		/// Applied as the alpha of GUI.color at the top of each ConsoleWindow call, so it fades the
		/// whole window contents.
		/// </summary>
		[Range(0,1)]
		public float winAlpha = 1;
		
		[System.Serializable]
		public class OutputColor {
			public Color Log = Color.white;
			public Color Warning = Color.yellow;
			public Color Error = Color.red;
		}

		public OutputColor outputColor;
		public bool autoScroll;

		// ************************************************
		// Temporary variable
		// ************************************************
		private Rect consoleRect; 
		/// <summary>
		/// Every captured entry in arrival order; only the Clear button and autoClearLog in Update
		/// shrink it.
		/// </summary>
		private List<logStruct> logResults = new List<logStruct>();
		private Vector2 scrollPos = Vector2.zero;
		
		/// <summary>
		/// Being a struct, two entries compare equal in Collapse's Distinct when message, stack
		/// trace and type all match.
		/// </summary>
		private struct logStruct {
			public string message, stackTrace;
			public LogType type;
		}
		
		/// <summary>
		/// Window id passed to GUILayout.Window; it differs from ids 1 and 2 used by the FPS and
		/// Heap windows.
		/// </summary>
		private const int windowID = 5456;
		private Color logColor;
		private string resizeLabel = "FullScreen";
		private string settingsLabel = "Settings";
		private bool isFullScreen = false;
		private bool isSettingsRun = false;
		private bool collapseLog = false;
		private bool autoClearLog = false;
		/// <summary>
		/// Normal-size rectangle saved before going full screen, or when restoring from minimized,
		/// and returned to when leaving full screen.
		/// </summary>
		private Rect tempMiddleRect;
		private bool draggableConsole = true;
		/// <summary>
		/// Points either to logResults itself or to a collapsed copy rebuilt on every GUI pass.
		/// </summary>
		private List<logStruct> resLogList = new List<logStruct>();
		
		// ************************************************
		// GUI Option
		// ************************************************
		public GUIStyle scrollViewStyle;
		public GUIStyle consoleText;
		public GUIStyle buttonStyle;
		public GUISkin consoleSkin;
		
		private int errorCount = 0;
		/// <summary>
		/// Set by a double tap in ListenCopyEvent and cleared once Copy is pressed, so each copy
		/// needs a new double tap.
		/// </summary>
		private bool isClipboardAvailable = false;
		/// <summary>
		/// Times of alternating taps; the parity of order decides which of the two the next tap
		/// overwrites.
		/// </summary>
		private float prevTime;
		private float currentTime;
		private int order = 0;

		private bool _isMinimize = false;
		/// <summary>
		/// Rectangle the Minimize buttons switch to; Init assigns it only when minimizeOnStart is
		/// set.
		/// </summary>
		private Rect _minisizeRect;
		private GUILayoutOption _buttonOption;
		private Color _guiColor = Color.white;

		private void Awake()
		{
			// Keeps the console across scene loads; outside development builds the object is
			// deactivated, though Init still runs afterwards.
			DontDestroyOnLoad(this.gameObject); 
			if (!Debug.isDebugBuild)
				this.gameObject.SetActive(false);

			Init();
		}

		private void Init()
		{
			// Both branches set the button font size to 20; only the starting rectangle and the
			// minimized state differ.
			if (minimizeOnStart) {
				buttonStyle.fontSize = 20;
				consoleRect = AlignmentAnchor(minSize.x, minSize.y); 
				_minisizeRect = consoleRect;
				_isMinimize = true;
			} else {
				buttonStyle.fontSize = 20;
				consoleRect = AlignmentAnchor(winSize.x, winSize.y); 
			}			
		}

		private void Update()
		{
			// Once more than 999 entries are held, the whole list is dropped at once rather than
			// trimmed from the oldest.
			if(autoClearLog && logResults.Count > 999)
				logResults.Clear();
		}
		
		// ************************************************
		// Function
		// ************************************************
		private void ConsoleLog( string logString, string stackTrace, LogType type )
		{
			logStruct l = new logStruct ();
			l.message = logString;
			l.stackTrace = stackTrace;
			l.type = type;
			logResults.Add(l);

			// errorCount is not reset by Clear, so the button shown while minimized keeps the
			// running total of errors and exceptions.
			if(type == LogType.Exception || type == LogType.Error)
				errorCount++;
		}

		/// <summary>
		/// Keeps one entry per distinct message, stack trace and type combination, so three
		/// identical warnings show once.
		/// </summary>
		static List<logStruct> Collapse(List<logStruct> fullList)
		{
			List<logStruct> tempResList = new List<logStruct>();
			var distinctList = fullList.Distinct();
			tempResList = distinctList.ToList();
			return tempResList;
		}

		/// <summary>
		/// Subscribing here and unsubscribing in OnDisable means messages logged while the
		/// component is disabled are not captured.
		/// </summary>
		private void OnEnable()
		{
			Application.logMessageReceived += ConsoleLog;
		}
		
		private void OnDisable()
		{
			Application.logMessageReceived -= ConsoleLog;
		}
		
		// ************************************************
		// GUI
		// ************************************************
		private void OnGUI()
		{
			// Checked before the window is laid out, using consoleRect from the previous pass.
			ListenCopyEvent();
			// GUILayout.Window returns the rectangle after any drag this frame; storing it back is
			// what makes moves persist.
			consoleRect = limitMoveByScreen ? ClampByRect(GUILayout.Window(windowID, consoleRect, ConsoleWindow, string.Empty, consoleSkin.window)) : GUILayout.Window(windowID, consoleRect, ConsoleWindow, string.Empty, consoleSkin.window);
		}
		
		private void ConsoleWindow( int winId )
		{
			// _guiColor is reused on each call; only its alpha changes.
			_guiColor.a = winAlpha;
			GUI.color = _guiColor;
			if (_isMinimize)
			{
				GUILayout.Label("Console", consoleSkin.label);
				// The minimized button shows the error count; pressing it restores the normal size
				// at the configured anchor.
				if (GUILayout.Button(errorCount.ToString(), buttonStyle))
				{
					consoleRect = AlignmentAnchor(winSize.x, winSize.y);
					// Also saved here so a later full-screen toggle has a normal rectangle to
					// return to.
					tempMiddleRect = consoleRect;
					resizeLabel = "FullScreen";
					_isMinimize = false;
				}
			} else {
				GUILayout.BeginHorizontal();
					// Full-screen buttons are 50 pixels tall; otherwise they use the button
					// style's line height.
					if (isFullScreen)
						_buttonOption = GUILayout.Height(50);
					else 
						_buttonOption = GUILayout.Height(buttonStyle.lineHeight);

				// ************************************************
				// Not display when enabling setting mode
				// ************************************************
				if(!isSettingsRun)
				{
					// Drawn only outside full screen; full screen gets its own Minimize button in
					// the row below.
					if (!isFullScreen && GUILayout.Button("Minimize", buttonStyle, _buttonOption))
					{
						consoleRect = _minisizeRect; 
						isFullScreen = false;
						_isMinimize = true;
					}
					if(GUILayout.Button(resizeLabel, buttonStyle, _buttonOption)){
						// Entering full screen saves the current rectangle first and leaving
						// restores it, while the label alternates between FullScreen and 2x size.
						if(!isFullScreen){
							tempMiddleRect = consoleRect;
							consoleRect = new Rect (0f, 0f, Screen.width, Screen.height);
							resizeLabel = "2x size";
						} else {
							consoleRect = tempMiddleRect;
							resizeLabel = "FullScreen";
						}
						isFullScreen = !isFullScreen;
					}
				}

					// ************************************************
					// Additional buttom when FullScreen 
					// ************************************************
					if(isFullScreen && !isSettingsRun)
					{
						if (GUILayout.Button("Minimize", buttonStyle, GUILayout.Height(50)))
						{
							consoleRect = _minisizeRect;
							isFullScreen = false;
							_isMinimize = true;
							resizeLabel = "FullScreen";
						}
						if(GUILayout.Button(settingsLabel, buttonStyle, GUILayout.Height(50))){
							isSettingsRun = true;
						}
						// The Copy button appears only in full screen and only after a double tap
						// has armed it.
						if(isClipboardAvailable && GUILayout.Button("Copy", buttonStyle, GUILayout.Height(50))){
							if(logResults.Count > 0)
							{
								string resMessage = string.Empty;
								foreach (var item in logResults)
								{
									// Only messages are copied, one per line; stack traces are
									// left out.
									resMessage += item.message + "\n";
								}
								CopyToClipboard(resMessage);
							}
							// Pressing Copy disarms it even when there was nothing to copy.
							isClipboardAvailable = false;
						}
					}
				GUILayout.EndHorizontal();

				// ************************************************
				// Not display when enabling setting mode
				// ************************************************
				if(!isSettingsRun)
				{
					// ************************************************
					// Scroll log history 
					// ************************************************
					scrollPos = GUILayout.BeginScrollView(scrollPos, scrollViewStyle);
					
					// Collapsing is recomputed every GUI pass, so it picks up new entries without
					// extra state.
					resLogList = collapseLog ? Collapse(logResults) : logResults;
					
					foreach (var item in resLogList)
					{
						// Assert uses a fixed magenta and unlisted types use white; the rest take
						// colors from outputColor, with Exception sharing the Error color.
						switch (item.type)
						{
							case LogType.Log:
							logColor = outputColor.Log;
							break;
							case LogType.Assert:
							logColor = Color.magenta;
							break;
							case LogType.Error:
							logColor = outputColor.Error;
							break;
							case LogType.Exception:
							logColor = outputColor.Error;
							break;
							case LogType.Warning:
							logColor = outputColor.Warning;
							break;
							default:
							logColor = Color.white;
							break;
						}
						
						GUI.contentColor = logColor;
						GUILayout.Label(item.message);
						if(item.type == LogType.Error || item.type == LogType.Exception) {
							GUILayout.Label(item.stackTrace);
						}
					}
					GUILayout.EndScrollView();
					
					// A y of infinity makes the scroll view settle at its bottom on the next pass;
					// this is skipped while the left mouse button is held so the user can scroll
					// back.
					if (autoScroll && !(Input.GetMouseButton(0)))
					{
						scrollPos.y = Mathf.Infinity;
					}

					// Reset so the Clear button and later GUI are not tinted by the last log's
					// color.
					GUI.contentColor = Color.white;
					GUILayout.BeginHorizontal();
					// ************************************************
					// Clear log history 
					// ************************************************
					if (GUILayout.Button("Clear", buttonStyle))
					{
						if (logResults.Count > 0)
						{
							logResults.Clear();
						}
					}
					
					GUILayout.EndHorizontal();

				} else {
					// ************************************************
					// Display setting menu 
					// ************************************************
					// Close setting menu 
					if(GUILayout.Button("OK", buttonStyle, _buttonOption)) 
						isSettingsRun = false;

					// Toggles write straight into fields read elsewhere: autoClearLog by Update,
					// collapseLog and autoScroll by the log view, draggableConsole by the drag
					// check at the end.
					GUILayout.Space(30);
					draggableConsole = GUILayout.Toggle(draggableConsole, "Enable console drag", consoleSkin.toggle);
					autoClearLog = GUILayout.Toggle(autoClearLog, "Auto Clear", consoleSkin.toggle);
					collapseLog = GUILayout.Toggle(collapseLog, "Collapse", consoleSkin.toggle);
					autoScroll = GUILayout.Toggle(autoScroll, "Auto Scroll", consoleSkin.toggle);
				}
			}
			
			// Make the window draggable
			if(draggableConsole && !isFullScreen) GUI.DragWindow();
		}

		/// <summary>
		/// Positions a width by height rectangle against the anchor; for example Center on a
		/// 1920x1080 screen with a 600x400 window gives x 660 and y 340. The default branch returns
		/// an empty rectangle.
		/// </summary>
		private Rect AlignmentAnchor(float width, float height){
			switch (anchor) {
			case Anchor.TopLeft:
				return new Rect(0, 0, width, height); 			
			case Anchor.Top:
				return new Rect((Screen.width - width)/2, 0, width, height);			
			case Anchor.TopRight:
				return new Rect(Screen.width - width, 0, width, height);			
			case Anchor.Left:
				return new Rect(0, (Screen.height - height)/2, width, height);			
			case Anchor.Center:
				return new Rect((Screen.width-width)/2, (Screen.height-height)/2, width, height);			
			case Anchor.Right:
				return new Rect(Screen.width - width, (Screen.height - height)/2, width, height);			
			case Anchor.BottomLeft:
				return new Rect(0, Screen.height - height, width, height);
			case Anchor.Bottom:
				return new Rect((Screen.width - width)/2, Screen.height - height, width, height);
			case Anchor.BottomRight:
				return new Rect(Screen.width - width, Screen.height - height, width, height);
			default:
				return new Rect(0, 0, 0, 0); 
			}
		}
		
		/// <summary>
		/// Keeps the window inside the screen: with a screen width of 1920 and a window width of
		/// 600, x 1500 becomes 1320 and x -20 becomes 0.
		/// </summary>
		private Rect ClampByRect(Rect rect)
		{
			rect.x = Mathf.Clamp(rect.x, 0, Screen.width  - rect.width);
			rect.y = Mathf.Clamp(rect.y, 0, Screen.height - rect.height);
			return rect;
		}
		
		private void CopyToClipboard(string message){
			Push(message);
		}

		// ************************************************
		// Clipboard copy 
		// ************************************************
		public void Push(string message){
			// Gets the current activity, asks it for the clipboard system service, and sets a
			// plain-text ClipData labeled log as the primary clip.
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject clipboardManager = activity.Call<AndroidJavaObject>("getSystemService", "clipboard");
			AndroidJavaClass clipData = new AndroidJavaClass("android.content.ClipData");
			AndroidJavaObject clip = clipData.CallStatic<AndroidJavaObject>("newPlainText","log", message);
			clipboardManager.Call("setPrimaryClip", clip);
		}

		/// <summary>
		/// Detects a double tap inside the window: taps alternately overwrite prevTime and
		/// currentTime, and a gap under 0.2 s arms Copy. Taps at 10.00 and 10.15 give 0.15 and arm
		/// it; a third tap at 12.00 replaces prevTime, leaving 1.85, so it does not.
		/// </summary>
		private void ListenCopyEvent(){
			// EventType.MouseDown
			Event e= Event.current;
			
			if(e.type.Equals(EventType.MouseDown)) { 
				if(consoleRect.Contains(e.mousePosition)) { 
					if(order % 2 == 0) {
						prevTime = Time.time;
					} else {
						currentTime = Time.time;
					}
					order ++;
					
					float diffTime = System.Math.Abs(currentTime - prevTime);
					if(diffTime < 0.2f){
						isClipboardAvailable = true;
					}
				}
			}
		}
	}
}

using UnityEngine;
using UnityEngine.Events;

#if UNITY_IOS || UNITY_IPHONE
using UnityEngine.iOS;
#endif

/// <summary>
/// Defines the orientation of UniWebView
/// </summary>
/// <value>For <code>Portrait</code>, the orientation will always be portrait during rotation.
/// For <code>LandScape</code>, it will always keep landscape.</value>
public enum UniWebViewOrientation
{
	Portrait,
	LandScape,
}

/// <summary>
/// Defines the edge that transition finished at.
/// </summary>
/// <value>For <code>Top</code>/<code>Left</code>/<code>Bottom</code>/<code>Right</code>, the UniWebView object will be in the top/left/bottom/right egde of enclosed view when transition ends.
/// For <code>None</code>, the UniWebView object will be at same position as it in the exit progress.</value>
public enum UniWebViewTransitionEdge
{
	None,      
	Top,       
	Left,      
	Bottom,    
	Right      
}

/*
 * Fits a UI panel's anchors to a screen rectangle. The rectangle is checked each frame and the
 * anchors are reapplied only when it changes. Awake runs the check once so the panel is placed
 * before the first frame, and GetSafeArea returns the last applied rectangle.
 */
using UniRx.Async;
using UnityEngine;
using UnityEngine.U2D;

public class SafeArea : MonoBehaviour
{
    [SerializeField] private RectTransform _canvas;
    [SerializeField] private RectTransform _panel;
    private Rect _lastSafeArea = new Rect(0, 0, 0, 0);

    public RectTransform Panel => _panel;

    public Rect GetSafeArea()
    {
        return _lastSafeArea;
    }

    public void Awake()
    {
        Update();
    }
    
    public void Update()
    {
        var safeArea = RequestSafeArea();

        if (safeArea != _lastSafeArea)
            ApplySafeArea(safeArea);
    }
    
    /// <summary>
    /// Returns the full screen rectangle, so the applied anchors span the whole screen.
    /// </summary>
    Rect RequestSafeArea()
    {
        var x = 0f;
        var y = 0f;
        var w = Screen.width;
        var h = Screen.height;
        
        return new Rect(x, y, w, h);
    }
    
    /// <summary>
    /// Converts the pixel rectangle to normalised anchors by dividing by the screen size. For
    /// example, on a 1080x1920 screen the rectangle (0, 0, 1080, 1920) gives a minimum of (0, 0)
    /// and a maximum of (1, 1).
    /// </summary>
    void ApplySafeArea (Rect area)
    {
        var anchorMin = area.position;
        var anchorMax = area.position + area.size;
        
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;
        
        _panel.anchorMin = anchorMin;
        _panel.anchorMax = anchorMax;
        Debug.LogFormat("SafeArea Anchors min ({0}, {1}) max({2}, {3})", anchorMin.x.ToString("F4"), 
                                                                          anchorMin.y.ToString("F4"), 
                                                                          anchorMax.x.ToString("F4"), 
                                                                          anchorMax.y.ToString("F4"));
        _lastSafeArea = area;
    }
}

/*
 * Once started, moves an object down each physics step at a set speed and destroys it when its
 * child sprite becomes invisible. Scrolling pauses while the app loses focus or is paused and
 * resumes when focus or play returns. ScrollDownObjectDestroy is raised on destruction.
 */
using System;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class ScrollDownObject : MonoBehaviour
{
    private SpriteRenderer _spriteRenderer;
    private bool _isAppPaused;
    private bool _isScrolling;

    public float ScrollSpeed { get; set; }

    public event Action ScrollDownObjectDestroy;

    /// <summary>
    /// Only the first SpriteRenderer in the children decides visibility, and the object is
    /// destroyed only in play mode.
    /// </summary>
    private void Start()
    {
        var observableTrigger = this.GetComponentInChildren<SpriteRenderer>()
            .OnBecameInvisibleAsObservable();

        observableTrigger.Subscribe(
            unit =>
            {
                if (Application.isPlaying)
                {
                    Destroy(gameObject);
                }
            });
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        _isAppPaused = !hasFocus;
        PauseScroll(_isAppPaused);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        _isAppPaused = pauseStatus;
        PauseScroll(_isAppPaused);
    }

    /// <summary>
    /// PauseScroll(false) resumes scrolling even before StartScroll has run, with ScrollSpeed still
    /// at its last value (0 at first), so nothing moves.
    /// </summary>
    public void PauseScroll(bool isPause)
    {
        _isScrolling = !isPause;
    }

    public void StartScroll(int scrollSpeed)
    {
        StartCoroutine(WaitAndStartScroll(scrollSpeed));
    }

    /// <summary>
    /// Speed and the scrolling flag are set after a short realtime wait, which does not depend on
    /// Time.timeScale.
    /// </summary>
    private IEnumerator WaitAndStartScroll(int scrollSpeed)
    {
        yield return new WaitForSecondsRealtime(0.001f);
        ScrollSpeed = scrollSpeed;
        _isScrolling = true;
    }

    private void FixedUpdate()
    {
        if (_isScrolling)
        {
            // Moves in world units per second scaled by ScrollSpeed, stepped by the fixed
            // time step.
            transform.position += Vector3.down * (Time.fixedDeltaTime * ScrollSpeed);
        }
    }

    /// <summary>
    /// Raised on every destruction, including the off-screen destroy set up in Start.
    /// </summary>
    private void OnDestroy()
    {
        if (ScrollDownObjectDestroy != null)
        {
            ScrollDownObjectDestroy();
        }
    }
}

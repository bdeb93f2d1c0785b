/*
 * Turns pointer presses on a UI element into per-frame events. The pointer handlers only tween the
 * scale, store the latest event and set a pressed flag. Update raises BtnDown on every frame while
 * the element is pressed, and raises BtnUp once after release. A static counter shared by every
 * listener lets BtnDown fire only while exactly one button is held, unless _isMultiTouch is set.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

// ReSharper disable InconsistentNaming
// ReSharper disable CheckNamespace
public class ButtonListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	#region Twining

	/// <summary>
	/// Shared by every listener: each press adds one and each release takes one away, never going
	/// below zero. ResetButtonListener sets it back to zero.
	/// </summary>
	private static int CountDownBtn = 0;

	#endregion

	private bool _pressed;
	private PointerEventData _currentEvent;

	[SerializeField]
	private bool _isMultiTouch;

	[SerializeField] private float _maxScale = 1f;

	public event System.Action<PointerEventData> BtnDown;
	public event System.Action<PointerEventData> BtnUp;

	#region Button Interface Implementation

	public void OnPointerDown(PointerEventData eventData)
	{
		CountDownBtn++;
		transform.DOScale(_maxScale, .2f);
		_currentEvent = eventData;
		_pressed = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		CountDownBtn--;
		if (CountDownBtn < 0)
		{
			CountDownBtn = 0;
		}

		transform.DOScale(1f, .2f);
		_currentEvent = eventData;
		_pressed = false;
	}

	#endregion

	private void Update()
	{
		if (_currentEvent != null)
		{
			if (_pressed)
			{
				if (BtnDown != null)
				{
					// Holding two listeners gives a count of 2, so a listener without multi-touch
					// stops raising BtnDown until one of the two is released.
					if (CountDownBtn == 1 || _isMultiTouch)
					{
						BtnDown(_currentEvent);
					}

				}
			}
			else
			{
				if (BtnUp != null) {
					BtnUp(_currentEvent);
				}
				// Clearing the event means BtnUp fires only on the first frame after release.
				_currentEvent = null;
			}
		}
	}

	void OnApplicationFocus(bool hasFocus)
	{
		if (!hasFocus)
		{
			transform.DOScale(1f, .2f);
		}
	}

	public static void ResetButtonListener()
	{
		CountDownBtn = 0;
	}
}

/*
 * Turns parameterless calls on this component into C# events, one event for each private method,
 * so listeners can react to those moments. Each method checks for subscribers first, because
 * invoking a null event throws a NullReferenceException.
 */
using System;
using UnityEngine;

public class ResultScreenAnimationProxy : MonoBehaviour
{
    public event Action OnCheastReady;
	public event Action OnCheastEnd;
	public event Action OnReplayButtonShow;
    public event Action OnFailIdleStart;
    public event Action OnManyChestStart;
    public event Action OnOnceChestStart;
    public event Action OnChestFlyEnd;

    private void OnceChestStart()
    {
        if (OnOnceChestStart != null)
        {
            OnOnceChestStart();
        }
    }

    private void CheastReady()
	{
		if (OnCheastReady != null)
		{
			OnCheastReady();
		}
	}
	private void CheastEnd()
	{
		if (OnCheastEnd != null)
		{
			OnCheastEnd();
		}
	}
	private void ReplayButtonShow()
	{
		if (OnReplayButtonShow != null)
		{
			OnReplayButtonShow();
		}
	}

    private void FailIdleStart()
    {
        if (OnFailIdleStart != null)
        {
            OnFailIdleStart();
        }
    }

    private void ChestFlyEnd()
    {
        if (OnChestFlyEnd != null)
        {
            OnChestFlyEnd();
        }
    }
}

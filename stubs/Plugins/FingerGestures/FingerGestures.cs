// Stand-in for FingerGestures (Bitgem): the static finger events the game subscribes to, raised by the
// host's "finger down|move|up|tap X Y" command through the Raise* methods (screen positions in pixels).
// Up carries the time held since that finger's down; a tap is a down, an up and a tap (count 1). While
// IsGesturesEnabled is false (the game disables its controls) no event is raised.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures
{
	public static readonly FingerGestures Instance = new FingerGestures();

	public static event Action<int, Vector2> OnFingerDown;
	public static event Action<int, Vector2> OnFingerMove;
	public static event Action<int, Vector2, float> OnFingerUp;
	public static event Action<int, Vector2, int> OnFingerTap;

	static readonly Dictionary<int, float> downTimes = new Dictionary<int, float>();

	public bool IsGesturesEnabled = true;

	public static void RaiseFingerDown(int finger, Vector2 pos)
	{
		downTimes[finger] = Time.time;
		if (Instance.IsGesturesEnabled && OnFingerDown != null) OnFingerDown(finger, pos);
	}

	public static void RaiseFingerMove(int finger, Vector2 pos)
	{
		if (Instance.IsGesturesEnabled && OnFingerMove != null) OnFingerMove(finger, pos);
	}

	public static void RaiseFingerUp(int finger, Vector2 pos)
	{
		float downTime;
		float held = downTimes.TryGetValue(finger, out downTime) ? Time.time - downTime : 0f;
		downTimes.Remove(finger);
		if (Instance.IsGesturesEnabled && OnFingerUp != null) OnFingerUp(finger, pos, held);
	}

	public static void RaiseFingerTap(int finger, Vector2 pos)
	{
		RaiseFingerDown(finger, pos);
		RaiseFingerUp(finger, pos);
		if (Instance.IsGesturesEnabled && OnFingerTap != null) OnFingerTap(finger, pos, 1);
	}
}

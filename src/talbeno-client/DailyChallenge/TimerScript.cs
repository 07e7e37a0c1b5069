/*
 * Counts down from the seconds given to StartTimer, frame by frame in Update. The remainder
 * delegate fires once, when the rest crosses remainderSeconds; the ended delegate fires at zero,
 * after which the timer stops.
 */
using UnityEngine;

/// <summary>
/// Counts down from StartTimer's seconds; calls the remainder delegate when remainderSeconds are left
/// and the ended delegate at zero.
/// </summary>
public class TimerScript : MonoBehaviour
{
	public delegate void TimerDelegate();

	public float remainderSeconds = 3600f;

	private float restSeconds;
	private bool isRunning = false;
	private TimerDelegate remainderDelegate;
	private TimerDelegate endedDelegate;

	public int RoundedRestSeconds
	{
		get
		{
			// Rounds up, so 0.2 seconds left still reads as 1.
			return Mathf.CeilToInt(restSeconds);
		}
	}

	/// <summary>
	/// The rest as hours:minutes:seconds.
	/// </summary>
	public string Timetext
	{
		get
		{
			int seconds = RoundedRestSeconds;
			// Example: 3725 seconds gives "1:02:05".
			return string.Format("{0}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
		}
	}

	public void StartTimer(int seconds)
	{
		// A negative count becomes 0, so the timer ends on the next frame.
		restSeconds = Mathf.Max(0, seconds);
		isRunning = true;
	}

	public void RegisterRemainderDelegate(TimerDelegate timerDelegate)
	{
		// Registering replaces the earlier delegate; only one of each kind is kept.
		remainderDelegate = timerDelegate;
	}

	public void RegisterEndedDelegate(TimerDelegate timerDelegate)
	{
		endedDelegate = timerDelegate;
	}

	private void Update()
	{
		if (!isRunning)
		{
			return;
		}
		float before = restSeconds;
		restSeconds = Mathf.Max(0f, restSeconds - Time.deltaTime);
		// Fires only on the frame that crosses from above remainderSeconds to at or below it, so a
		// start at or below remainderSeconds never fires it.
		if (before > remainderSeconds && restSeconds <= remainderSeconds && remainderDelegate != null)
		{
			remainderDelegate();
		}
		if (restSeconds <= 0f)
		{
			isRunning = false;
			if (endedDelegate != null)
			{
				endedDelegate();
			}
		}
	}
}

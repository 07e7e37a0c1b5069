using UnityEngine;

/// <summary>
/// A bar of segments: Value (0 to 1) is the filled part, GainPoints the segments an upgrade would add
/// (negative: take away). The segments' art is the scene's; the stand-in keeps the values.
/// </summary>
public class SegmentedProgressBar : MonoBehaviour
{
	public int segments = 10;

	private float barValue;
	private float gainPoints;

	public int Segments
	{
		get
		{
			return segments;
		}
	}

	public float Value
	{
		get
		{
			return barValue;
		}
		set
		{
			barValue = Mathf.Clamp01(value);
		}
	}

	public float GainPoints
	{
		get
		{
			return gainPoints;
		}
		set
		{
			gainPoints = value;
		}
	}
}

using System.Text;
using UnityEngine;

/// <summary>
/// A string formatter to help format floats into time or velocity string formats.
/// </summary>
public sealed class StringFormatter 
{
    /// <summary>
    /// A string builder used in the timeFormattedString function.
    /// </summary>
	private StringBuilder timeBuilder;

    /// <summary>
    /// This is a singleton so the only time it is constructed is when the instance variable is instantiated.
    /// </summary>
	private StringFormatter() 
    {
		// The capacity fits the five-character "00:00" shape. Longer output grows the builder as
		// needed.
		timeBuilder = new StringBuilder(5);
	}

    /// <summary>
    /// Holds the singleton instance of the StringFormatter.
    /// </summary>
	private static readonly StringFormatter instance = new StringFormatter();

    /// <summary>
    /// Gets the instance for the Singleton: StringFormatter.
    /// </summary>
    /// <value>The instance.</value>
	public static StringFormatter Instance
	{
		get { return instance; }
	}

    /// <summary>
    /// Turns a float value into a time format of whole part and hundredths. (example: 1.5 -> "01:50")
    /// </summary>
    /// <param name="time">The time.</param>
    /// <returns></returns>
	public string timeFormattedString(float time) 
    {
		// Both time methods share one builder, so each clears it first. ToString returns a new
		// string, so earlier results are unaffected.
		timeBuilder.Remove(0, timeBuilder.Length);

		// The whole part goes before the colon and the hundredths after it, e.g. 12.34 gives about
		// 12 and 34.
		int minutes = Mathf.FloorToInt(time);
		int centiSeconds = Mathf.FloorToInt((time - (int)time) * 100f);

		if (minutes < 10) { timeBuilder.Append('0'); }
		timeBuilder.Append(minutes);
		timeBuilder.Append(':');

		if (centiSeconds < 10) { timeBuilder.Append('0'); }
		timeBuilder.Append(centiSeconds);
		
		return timeBuilder.ToString();
	}

    /// <summary>
    /// Turns a float value into a minute format. (example: 70 -> "01:10")
    /// </summary>
    /// <param name="time">The time.</param>
    /// <returns></returns>
    public string timeFormattedMinutesString(float time)
    {
        timeBuilder.Remove(0, timeBuilder.Length);

        // Example: 605 gives 10 minutes and 5 seconds, "10:05". 6000 or more prints three minute
        // digits, e.g. "100:00".
        int minutes = Mathf.FloorToInt(time / 60);
        int seconds = Mathf.FloorToInt(time % 60);

        if (minutes < 10) { timeBuilder.Append('0'); }
        timeBuilder.Append(minutes);
        timeBuilder.Append(':');

        if (seconds < 10) { timeBuilder.Append('0'); }
        timeBuilder.Append(seconds);

        return timeBuilder.ToString();
    }

    /// <summary>
    /// Formats a velocity value. Currently returns an empty string.
    /// </summary>
    /// <param name="val">The val.</param>
    /// <returns></returns>
    public string velocityFormattedString(float val)
    {
        return string.Empty;
    }
}

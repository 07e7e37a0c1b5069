/// <summary>
/// The states of the start lights, in the order StartLightScript turns them on over the countdown.
/// </summary>
public enum LightsState
{
	LIGHTS_OFF,
	FIRST_RED_ON,
	SECOND_RED_ON,
	FIRST_YELLOW_ON,
	SECOND_YELLOW_ON,
	GREEN_ON
}

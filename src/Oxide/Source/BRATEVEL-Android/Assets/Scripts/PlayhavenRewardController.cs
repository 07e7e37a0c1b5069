/*
 * Holds only the key string for credit rewards.
 */
using UnityEngine;

public class PlayhavenRewardController : MonoBehaviour {

	public const string PlayHavenRewardCredits = "credits";
}

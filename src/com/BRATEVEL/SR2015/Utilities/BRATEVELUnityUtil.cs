/*
 * Reports a fixed platform name, always android, through the read-only PLATFORM property.
 */
using UnityEngine;

public class PlatformManager
{	
	private static string platform = "android";
	public static string PLATFORM { get { return platform; } }
}

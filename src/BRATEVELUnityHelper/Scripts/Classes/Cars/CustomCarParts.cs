/*
 * Inspector-assigned references for a car's rim prefab folder, wheel transforms and wing
 * transforms, read by CarData when swapping rims and wings.
 */
using UnityEngine;
using System;

[Serializable]
public class CustomCarParts
{
	[SerializeField]
	string rimPrefabResourcePath;
	
	[SerializeField]
	GameObject wheelPrefab;
	
	[SerializeField]
	Transform leftWheelTransform;

	[SerializeField]
	Transform rightWheelTransform;
	
	[SerializeField]
	Transform[] wingTransforms;
	

	public string RimPrefabResourcePath
	{
		get
		{
			// A null or empty path falls back to "Rims" and keeps that value for later reads.
			if( rimPrefabResourcePath == null || rimPrefabResourcePath.Equals( string.Empty ) )
			{
				rimPrefabResourcePath = "Rims";
			}
			
			return rimPrefabResourcePath;
		}
	}
	
	public GameObject WheelPrefab
	{
		get
		{
			return wheelPrefab;
		}
	}
	
	public Transform LeftWheelTransform
	{
		get
		{
			return leftWheelTransform;
		}
	}
	
	public Transform RightWheelTransform
	{
		get
		{
			return rightWheelTransform;
		}
	}
	
	public Transform[] WingTransforms
	{
		get
		{
			return wingTransforms;
		}
	}
}

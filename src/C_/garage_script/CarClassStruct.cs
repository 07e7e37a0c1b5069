/*
 * Serializable pair of a class name and the scene object shown for that class.
 */
using System;
using UnityEngine;


[Serializable]
public class CarClassStruct
{
	public string className;

	public GameObject parentObject;
}

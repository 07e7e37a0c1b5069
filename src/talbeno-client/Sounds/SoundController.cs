/*
 * Base class for the sound components, in which the lifecycle methods and RootOnEnable are empty.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {
	
	void Awake() 
	{    
	}
	void Start() 
	{ 
	}
    public void RootOnEnable()
	{}

    void OnEnable()
    {
        RootOnEnable();
    }
}

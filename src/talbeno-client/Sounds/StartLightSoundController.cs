/*
 * Plays a start-light beep for each light change reported by the StartLightScript on the same
 * object. A high clip plays when the green light comes on and a low clip for every other state.
 */
using UnityEngine;

//attached to the StartLightSound GO - a child of StartLightQueue GO

public class StartLightSoundController : SoundController {

    public AudioClip lowStartLightClip;
    public AudioClip highStartLightClip;
    
    AudioSource lowStartLightSource;
    AudioSource highStartLightSource;
	
	void Start () 
    {
        // Requires a StartLightScript on this same GameObject, because GetComponent does not
        // search children.
        StartLightScript startLightScript = GetComponent<StartLightScript>();
        startLightScript.RegisterStartLightDelegate(new StartLightScript.StartLightDelegate(StartLightDelegate));
        lowStartLightSource = gameObject.AddComponent("AudioSource")as AudioSource;
        lowStartLightSource.loop = false;
        lowStartLightSource.clip = lowStartLightClip;
        lowStartLightSource.volume = 1.0f;
        lowStartLightSource.playOnAwake = false;

        highStartLightSource = gameObject.AddComponent("AudioSource")as AudioSource;
        highStartLightSource.loop = false;
        highStartLightSource.clip = highStartLightClip;
        highStartLightSource.volume = 1.0f;
        highStartLightSource.playOnAwake = false;
	}

    /// <summary>
    /// Every state other than GREEN_ON plays the low clip.
    /// </summary>
    private void StartLightDelegate(LightsState state)
    {
        if (state == LightsState.GREEN_ON)
        {
            highStartLightSource.Play();
        }
        else
        {
            lowStartLightSource.Play();
        }
    }
}

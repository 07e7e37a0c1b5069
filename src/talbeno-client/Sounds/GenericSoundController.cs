/*
 * Adds an AudioSource at Start and plays the assigned clip once.
 */
using UnityEngine;

//attached to the Intro popup GO
public class GenericSoundController : SoundController {

    public AudioClip audioClip;
    private AudioSource audioSource;
	
	void Start () 
    {
        audioSource = gameObject.AddComponent("AudioSource")as AudioSource;
        audioSource.clip = audioClip;
        audioSource.Play();
	}

    void OnEnable()
    {
        RootOnEnable();
    }

}

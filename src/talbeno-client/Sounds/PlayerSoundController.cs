/*
 * Gives the player's car engine, tire squeal, burnout and boost sounds. Start adds one AudioSource
 * per sound and subscribes to the race sound events. Each handler only plays or stops its source,
 * while Update bends the looping engine pitch with the racer's RPM.
 */
using UnityEngine;

//Attached to Player object in RaceScene
public class PlayerSoundController : SoundController {

     RacerScript player;   

    public AudioClip engineClip;
    public AudioClip tireSqueelClip;
    public AudioClip burnoutClip;
    public AudioClip boostClip;
    public AudioClip boostLoopClip;
    public AudioClip engineIdle;
    
    AudioSource engineSource;
    AudioSource tireSqueelSource;
    AudioSource burnoutSource;
    AudioSource boostSource;
    AudioSource boostLoopSource;
    AudioSource engineIdleSource;

    public float lowestPitch = 1.0f;
    public float rpmPitchFactor = 1.0f;
    public float engineVolume = 1.0f;
    public float tireSqueelVolume = 1.0f;
    public float burnoutVolume = 1.0f;
    /// <summary>
    /// Private, so both boost sources always take this value from Start.
    /// </summary>
    float boostVolume = 1.0f;
    public float engineIdleVolume = 1.0f;


	void Start () 
    {
        player = transform.GetComponent<RacerScript>();
        engineSource = gameObject.AddComponent("AudioSource") as AudioSource;
        engineSource.loop = true;
        engineSource.playOnAwake = false;
        engineSource.clip = engineClip;
        engineSource.volume = engineVolume;
        // The engine loop starts at once; the other sources wait for their events.
        engineSource.Play();

        tireSqueelSource = gameObject.AddComponent("AudioSource") as AudioSource; 
        tireSqueelSource.loop = false;
        tireSqueelSource.playOnAwake = false;
        tireSqueelSource.clip = tireSqueelClip;
        tireSqueelSource.volume = tireSqueelVolume;
        
        burnoutSource = gameObject.AddComponent("AudioSource") as AudioSource;
        burnoutSource.loop = false;
        burnoutSource.playOnAwake = false;
        burnoutSource.clip = burnoutClip;
        burnoutSource.volume = burnoutVolume;

        boostSource = gameObject.AddComponent("AudioSource") as AudioSource;
        boostSource.loop = false;
        boostSource.playOnAwake = false;
        boostSource.clip = boostClip;
        boostSource.volume = boostVolume;
        
        // playBoostSound starts the one-shot boost clip and this loop together, and nosReleased
        // stops only the loop.
        boostLoopSource = gameObject.AddComponent("AudioSource") as AudioSource;
        boostLoopSource.loop = true;
        boostLoopSource.playOnAwake = false;
        boostLoopSource.clip = boostLoopClip;
        boostLoopSource.volume = boostVolume;

        BRATEVELEventManager.Instance.AddListener(playBurnoutSound, "playBurnoutSound");
        BRATEVELEventManager.Instance.AddListener(playWheelieSound, "playWheelieSound");
        BRATEVELEventManager.Instance.AddListener(playBoostSound, "playBoostSound");
        BRATEVELEventManager.Instance.AddListener(nosReleased, "nosReleased");
	}


    void Update()
    {
        // Pitch rises linearly from lowestPitch. With lowestPitch 1.0, rpmPitchFactor 0.5 and an
        // RPM of 2, the pitch is 2.0. This relies on Start having set engineSource and player.
        engineSource.pitch = lowestPitch + rpmPitchFactor * player.RPM;
    }
	
	void OnDestroy()
	{
		BRATEVELEventManager.Instance.DetachListener(playBurnoutSound, "playBurnoutSound");
		BRATEVELEventManager.Instance.DetachListener(playWheelieSound, "playWheelieSound");
		BRATEVELEventManager.Instance.DetachListener(playBoostSound, "playBoostSound");
		BRATEVELEventManager.Instance.DetachListener(nosReleased, "nosReleased");
    }

    bool playBurnoutSound(object sender)
    {
        burnoutSource.Play();
		return false;
    }

    bool playWheelieSound(object sender)
    {
        tireSqueelSource.Play();
		return false;
    }

    bool playBoostSound(object sender)
    {
        boostSource.Play();
        boostLoopSource.Play();
		return false;
    }

    bool nosReleased(object sender)
    {
        boostLoopSource.Stop();
		return false;
    }
}

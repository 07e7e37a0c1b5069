using UnityEngine;

//attached to the  Post race popup GO.
//used to play win or lose sound post race

public class PostRaceSoundController : SoundController {

    public AudioClip winSoundClip;
    public AudioClip loseSoundClip;

    AudioSource winSoundSource;
    AudioSource loseSoundSource;

    bool leveledUp = false;
    
    bool isInit = false;
	
	void Start () 
    {
        isInit = true;
        
        winSoundSource = gameObject.AddComponent("AudioSource")as AudioSource;
        winSoundSource.loop = false;
        winSoundSource.playOnAwake = false;
        winSoundSource.clip = winSoundClip;
        winSoundSource.volume = 1.0f;

        loseSoundSource = gameObject.AddComponent("AudioSource")as AudioSource;
        loseSoundSource.loop = false;
        loseSoundSource.playOnAwake = false;
        loseSoundSource.clip = loseSoundClip;
        loseSoundSource.volume = 1.0f;


        BRATEVELEventManager.Instance.AddListener(LevelUp, "leveledUp");
	}

    /// <summary>
    /// On first enable OnEnable runs before Start, so isInit skips playing before the sources
    /// exist. Later enables play the result, and tutorial races always sound as wins.
    /// </summary>
    void OnEnable()
    {
        RootOnEnable();
        if (!isInit)
            return;
                
        RaceStatsManager manager = ManagerFactory.Instance.RaceStatsManager;
        bool isWon = manager.IsRaceWon;

        if (isWon || manager.RaceType == eRaceType.TUTORIAL)
        {
            PlayWinSound();
        }
        else
        {
            PlayLoseSound();
        }
    }

    void OnDestroy()
    {
        BRATEVELEventManager.Instance.DetachListener(LevelUp, "leveledUp");
    }

    /// <summary>
    /// A level-up suppresses one result sound, and the flag is then cleared by either play call.
    /// </summary>
    public void PlayLoseSound()
    {
        //if player leveled up - play only the level up sound

        if (!leveledUp)
            loseSoundSource.Play();

        leveledUp = false;
    }

    public void PlayWinSound()
    {
        //if player leveled up - play only the level up sound

        if (!leveledUp)
            winSoundSource.Play();

        leveledUp = false;
    }

    bool LevelUp(object sender)
    {
        leveledUp = true;
        return false;
    }
}

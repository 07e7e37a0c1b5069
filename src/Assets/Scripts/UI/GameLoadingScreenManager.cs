/*
 * Plays the splash movie on Awake, then runs a loading screen that lasts across scene loads until
 * the next scene's loading is complete. Each frame it slides a garage door upward with growing
 * speed and shows the scene manager's load percentage as text. A gradient sprite is raised in
 * proportion to that percentage. When the door passes the offscreen threshold, server
 * communication is started once. At 100 percent the object destroys itself and sends the player to
 * the tutorial, the starter pack scene or the garage, depending on the active profile. The audio
 * sources it plays are created in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SplashPageScript : MonoBehaviour   
{
    public TextAsset botCSVFile;
    public TextAsset opponentsCSVFile;
    public bool botModeEnabled = false;
    public EZScreenPlacement BRATEVELButton;
    public EZScreenPlacement leftAnchor;
    public EZScreenPlacement rightAnchor;
    public Transform doorTransform;
    public Transform gradientTransform; 
    public tk2dTextMesh loadingPercentText;
    public AudioClip startGameSoundClip;
    public AudioClip carEngineStartClip;
    public AudioClip garageDoorClip;
    public AudioClip garageDoorLoopClip;

    private Vector3 origDoorPos;
    private bool holdDoor = false;
    private float buttonWidth = Screen.width/5;
    private float buttonHeight = Screen.height/5;
    /// <summary>
    /// Per-frame upward step of the door in world units; it grows by 1 each frame, so the first
    /// three frames move 10, 11 and 12 units, 33 in total.
    /// </summary>
    private float momentum = 10f;

    private int loadingPercent;
    protected Rect clearPrefsRect;
    protected Rect deleteAllAccountsRect;
    protected Rect initBotsRect;

    private bool gameIsStarted = false;
    private float gradientSizeY;
    private float gradientMovementDelta;
    private float doorHeight;
    private Vector3 originalGradientPosition;

    private AudioSource carEngineStartSource;
    private AudioSource garageDoorSource;
    private AudioSource garageDoorLoopSource;
    private AudioSource startGameSoundSource;

    void Awake()
    {
        iPhoneUtils.PlayMovie("splash_2x.mp4", Color.black, iPhoneMovieControlMode.CancelOnTouch);
    }
    // Use this for initialization
    void Start () {
        // An orthographic size is half the view height, so 1.9 times it is just under one full
        // screen height; the door counts as gone once its y reaches this value.
        offscreenEpsilon = Camera.mainCamera.orthographicSize * 1.9f;
        origDoorPos = doorTransform.position;
        clearPrefsRect = new Rect(50f, 50f, buttonWidth, buttonHeight);

        deleteAllAccountsRect = new Rect(50f, 250f, buttonWidth, buttonHeight);

        initBotsRect = new Rect(600f, 300f, buttonWidth, buttonHeight);

        originalGradientPosition = gradientTransform.position;
        gradientSizeY = gradientTransform.GetComponentInChildren<tk2dSprite>().renderer.bounds.size.y;
        doorHeight = doorTransform.GetComponentInChildren<tk2dSprite>().renderer.bounds.size.y;
        // Total distance the gradient travels between 0 and 100 percent: for a gradient 12 units
        // tall and a door 8 units tall it rises 4 units, 2 of them at 50 percent.
        gradientMovementDelta = gradientSizeY - doorHeight;

        //set up car sound
        carEngineStartSource = gameObject.AddComponent<AudioSource>();
        carEngineStartSource.loop = false;
        carEngineStartSource.clip = carEngineStartClip;
        carEngineStartSource.volume = 1f;
        carEngineStartSource.playOnAwake = false;

        if (botModeEnabled)
        {
            GameParameters.IsBotMode = true;
        }
        //set up garage door sound
        garageDoorSource = gameObject.AddComponent<AudioSource>();
        garageDoorSource.loop = false;
        garageDoorSource.clip = garageDoorClip;
        garageDoorSource.volume = 1f;
        garageDoorSource.playOnAwake = false;

        // set up startgame sound
        startGameSoundSource = gameObject.AddComponent<AudioSource>();
        startGameSoundSource.loop = false;
        startGameSoundSource.clip = startGameSoundClip;
        startGameSoundSource.volume = 1f;
        startGameSoundSource.playOnAwake = false;

        // The coroutine waits one frame, so the start sound plays on the frame after Start rather
        // than inside it.
        StartCoroutine(StartAfterMovie());
		
        // Keeps the loader alive through the scene loads it reports on; Update destroys it once
        // loading reaches 100 percent.
        DontDestroyOnLoad(gameObject);
    }
    IEnumerator StartAfterMovie()
    {
        yield return null;
        startGameSoundSource.Play();
    }
    void OnDestroy()
    {
        // Frees assets left unreferenced by the scenes that were swapped while the loader was
        // alive.
        Resources.UnloadUnusedAssets();
    }

    bool doorSoundPlayed = false;
	bool carEnginePlayed = false;
    float offscreenEpsilon;
    /// <summary>
    /// origDoorPos is used as the running door position, so the starting position is not kept; both
    /// sounds play only on the first call.
    /// </summary>
    void SlideDoorUp()
    {
        origDoorPos.y += momentum;
        momentum += 1f;
        doorTransform.position = origDoorPos;
        if (!doorSoundPlayed)
        {
            garageDoorSource.Play();
            doorSoundPlayed = true;
        }
		if(!carEnginePlayed)
		{
			carEngineStartSource.Play();
			carEnginePlayed = true;
		}
    }

    // Update is called once per frame
    void Update()
    {
        SlideDoorUp();
        leftAnchor.SetCamera();
        rightAnchor.SetCamera();
        BRATEVELButton.SetCamera();
        loadingPercent = ManagerFactory.Instance.SceneManager.Percentloaded;
        loadingPercentText.text = loadingPercent + "%";
        loadingPercentText.Commit(); 

        // At 50 percent with a delta of 4, the gradient sits 2 units above its original position.
        gradientTransform.position = originalGradientPosition + new Vector3(0, 
            gradientMovementDelta*((float)(loadingPercent))/100.0f, 0);
        
        // gameIsStarted ensures StartGame, and so InitServerCommunication, runs only once, even
        // though the door keeps rising every frame.
        if(doorTransform.position.y >= offscreenEpsilon &&
            !gameIsStarted)
        {
            StartGame();
        }
        
        // Unity's Destroy takes effect at the end of the frame, so the routing below still runs in
        // this call.
        if(loadingPercent >= 100)
        {
            Destroy(this.gameObject);
            // A profile that has not done the tutorial goes to the tutorial. Otherwise it goes to
            // the starter packs until it has seen them, and to the garage after that.
            if(PlayerManager.ActiveProfile.IsTutorialDone)
            {
                if (!PlayerManager.ActiveProfile.HasSeenStarterPacks)
                {
                    ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.STARTER_PACK_SCENE);
                }
                else
                {
                    ManagerFactory.Instance.SceneManager.LoadGarageScene();
                    BRATEVELEventManager.Instance.QueueEvent("LoadingIsDone");
                }
            }
            else
            {
                ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.TUTORIAL_SCENE);
            }
        }
    }

    /// <summary>
    ///  BRATEVELButton button link for loading the webview popup
    /// </summary>
    void LoadWebpage()
    {
        ManagerFactory.Instance.AnalyticsManager.BRATEVELButton("Splash");
        MenuEventHandler.Instance.BRATEVELButtonPressed();
    }
    /// <summary>
    /// Button link to load the next screen.
    /// </summary>
    void loadMainMenuScene()
    {

         BRATEVELEventManager.Instance.TriggerEvent ("startLoading");
    }

    void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
        PlayerManager.PrefsCleared();
    }
    
    void StartGame()
    {
        BRATEVELUnityHelper.Instance.NetworkManager.InitServerCommunication ();
        gameIsStarted = true;
    }
}

using UnityEngine;

public class ShowFPS : MonoBehaviour {

    public tk2dTextMesh fpsText;

    private float accum = 0f; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeLeft; // Left time for current interval

    public float updateInterval = 0.5f;

	// Use this for initialization
	void Awake () {
        // Keeps the parent alive across scenes; this object must have a parent.
        DontDestroyOnLoad(transform.parent.gameObject);
	}
    void Start()
    {
        fpsText = GetComponent<tk2dTextMesh>();
        // With no text mesh, disabling stops Update from writing to null.
        if (!fpsText)
        {
            enabled = false;
            return;
        }
        timeLeft = updateInterval;
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        // Averages per-frame fps rather than frames over time: frames of 0.02s and 0.01s give (50
        // + 100) / 2 = 75. A timeScale of 0 makes the reading 0.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeLeft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;
            string format = System.String.Format("{0:F2} FPS", fps);
            fpsText.text = format;
            fpsText.Commit();

            // Resets to a full interval; any overshoot past zero is dropped.
            timeLeft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}

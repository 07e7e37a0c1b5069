/*
 * Moves the player and opponent icons along a progress bar in proportion to the distance each has
 * covered, and shows the player's elapsed time. Start records the icons' start positions and the
 * bar length from the player icon to the finish line. Update maps each racer's distance over the
 * race length onto that length. The opponent icon moves only when the race has an opponent script.
 */
using UnityEngine;

public class RaceProgressBar : MonoBehaviour {
	private GameObject mainCamera;
	private RaceScript raceScript;
	public Transform playerCarIconTransform;
	public Transform opponentCarIconTransform;
	public Transform finishLineTransform;
	public tk2dTextMesh timeLabel;
	
	private Vector3 playerStartPos;
	private Vector3 opponentStartPos;
	private Vector3 endPos;
	
	
	private float distance;

	private Vector3 offset;
	
	private void Awake()
	{
		mainCamera = GameObject.FindWithTag("MainCamera");
	}

	void Start () {
		raceScript = mainCamera.GetComponent<RaceScript>();

		playerStartPos = playerCarIconTransform.position;
		opponentStartPos = opponentCarIconTransform.position;
		endPos = finishLineTransform.position;
		// The bar length is measured from the player icon, and the opponent icon uses the same
		// length.
		distance = endPos.x - playerStartPos.x;
	}
	
	// Update is called once per frame
	void Update () {
		playerCarIconTransform.position = updateIconPosition(raceScript.PlayerScript, playerStartPos);
		if (raceScript.OpponentScript != null)
		{
			opponentCarIconTransform.position = updateIconPosition(raceScript.OpponentScript, opponentStartPos);
		}
		timeLabel.text = StringFormatter.Instance.timeFormattedString(raceScript.PlayerScript.RacerT);
		timeLabel.Commit();
	}
	
	private Vector3 updateIconPosition(RacerScript racer, Vector3 startPos)
	{
		// Example: 200 of 400 distance, bar length 10 and start x -5 give x = 0; nothing is
		// clamped, so a distance past the race length puts the icon beyond the finish line.
		float fracDistance = racer.RacerDistance / raceScript.Length;
		Vector3 retVector = startPos;
		retVector.x = distance * fracDistance + startPos.x;
		return retVector;
	}
}

/*
 * Runs a batch of simulated races across scene reloads, with PlayerPrefs as the only state carried
 * between runs. Start reads the car stats, their increments and a remaining-run count. Each
 * end-of-race event logs the values and the opponent's time, steps each value by its increment,
 * writes them back and reloads RaceSimulation. The next run's opponent reads the stepped stats
 * through the same keys.
 */
using UnityEngine;
using System.Collections;

public class SimulationController : MonoBehaviour {

	SimulationStruct HPSimStruct = new SimulationStruct();
	SimulationStruct TQSimStruct = new SimulationStruct();
	SimulationStruct WTSimStruct = new SimulationStruct();
	SimulationStructFloat ACSimStruct = new SimulationStructFloat();
	
	/// <summary>
	/// Holds only the three int structs; the float acceleration struct is stepped separately.
	/// </summary>
	ArrayList structList = new ArrayList();
	
	int curSimRun;
	int numSimulationRuns;
	float accelCoefficient;
	
	
	// Use this for initialization
	void Start () {
	
		retrievePrefs();
		
		structList.Add(HPSimStruct);
		structList.Add(TQSimStruct);
		structList.Add(WTSimStruct);
		
		BRATEVELEventManager.Instance.AddListener(endSimRace, "endRaceEvent");
	}
	
	void OnDestroy() {
		BRATEVELEventManager.Instance.DetachListener(endSimRace, "endRaceEvent");
	}
	
	bool endSimRace(object sender) {
		Debug.Log("Simulation run: HP " + HPSimStruct.val + " TQ " + TQSimStruct.val + " WT " + WTSimStruct.val + " accel " + ACSimStruct.val + " time " + ((RaceScript)sender).OpponentScript.RacerT);
		incrementValues();	
		
		return false;
	}
	
	void incrementValues()
	{
		// With 0 or 1 run left nothing is stepped, saved or reloaded, so the batch stops. For
		// example, a count of 3 reloads at 3 and 2, giving 3 races.
		if( numSimulationRuns > 1 )
		{
			foreach( SimulationStruct sStruct in structList )
			{
				sStruct.val += sStruct.increment;
			}
			
			ACSimStruct.val += ACSimStruct.increment;
			
			numSimulationRuns--;
			
			setPrefs();
			transitionToRaceScene();
		}
	}
	
	void retrievePrefs()
	{
		HPSimStruct.val = PlayerPrefs.GetInt("carHP");
		// Missing keys read as 0, so an unset increment keeps that value constant.
		HPSimStruct.increment = PlayerPrefs.GetInt("hpIncrement");
		TQSimStruct.val = PlayerPrefs.GetInt("carTQ");
		TQSimStruct.increment = PlayerPrefs.GetInt("tqIncrement");
		WTSimStruct.val = PlayerPrefs.GetInt("carWT");
		WTSimStruct.increment = PlayerPrefs.GetInt("wtIncrement");
		ACSimStruct.val = PlayerPrefs.GetFloat("accelCoefficient");
		ACSimStruct.increment = PlayerPrefs.GetFloat("accelIncrement");
		
		numSimulationRuns = PlayerPrefs.GetInt("numSimulationRuns");
	}
	
	void setPrefs()
	{
		PlayerPrefs.SetInt("carHP", HPSimStruct.val);
		PlayerPrefs.SetInt("carTQ", TQSimStruct.val);
		PlayerPrefs.SetInt("carWT", WTSimStruct.val);
		PlayerPrefs.SetFloat("accelCoefficient", ACSimStruct.val);
		PlayerPrefs.SetInt("numSimulationRuns", numSimulationRuns);
	}
	
	void transitionToRaceScene()
	{
		Application.LoadLevelAsync("RaceSimulation");
	}
	
	void transitionToPostRaceScene()
	{
		Application.LoadLevelAsync("PostRaceScene");
	}
	
	internal class SimulationStruct
	{
		public int val;
		public int increment;
	}
	
	internal class SimulationStructFloat
	{
		public float val;
		public float increment;
	}
}

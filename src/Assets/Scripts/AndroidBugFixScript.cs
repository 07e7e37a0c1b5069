/*
 * Builds one carousel entry at startup on an object that persists across scene loads. The entry is
 * a new "CarouselItem" object holding an instantiated stats panel and a car loaded by name. A
 * StatsBarScript is wired to the panel's labels and bars, and the entry is handed to the
 * CarouselContainer on the same object.
 */
using UnityEngine;

public class AndroidBugFixScript : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        DontDestroyOnLoad(this.gameObject);
        // The CarouselContainer must sit on this same GameObject; GetComponent returns null
        // otherwise and the AddItem call fails.
        var carouselCont = this.gameObject.GetComponent<CarouselContainer>();
        carouselCont.AddItem(CreateCarouselElement("Fiat 500"));
	}

    GameObject CreateCarouselElement(string carName)
    {
        var obj = new GameObject("CarouselItem");
        obj.AddComponent<CarouselItem>();

        var statsobj = (GameObject)Instantiate(Resources.Load("UI/car stats center garage"));
        statsobj.transform.parent = obj.transform;

        var carobj = ManagerFactory.Instance.CarManager.LoadCarByName(carName);
        carobj.transform.parent = obj.transform;

        var statsbar = statsobj.AddComponent<StatsBarScript>();

        // The lookups below walk the prefab hierarchy by exact child names, so renaming a child in
        // the prefab breaks the wiring that follows.
        var button = statsobj.transform.FindChild("stats button").gameObject;

        statsbar.hpLabel = button.transform.FindChild("Stats_HP_Amount").GetComponent<tk2dTextMesh>();
        statsbar.tqLabel = button.transform.FindChild("Stats_TQ_Amount").GetComponent<tk2dTextMesh>();
        statsbar.wtLabel = button.transform.FindChild("Stats_WT_Amount").GetComponent<tk2dTextMesh>();

        statsbar.hpBar = button.transform.FindChild("progress bar1").GetComponent<SegmentedProgressBar>();
        statsbar.tqBar = button.transform.FindChild("progress bar2").GetComponent<SegmentedProgressBar>();
        statsbar.wtBar = button.transform.FindChild("progress bar4").GetComponent<SegmentedProgressBar>();

        statsbar.carNameLabel = statsobj.transform.FindChild("Car Type").GetComponent<tk2dTextMesh>();
        statsbar.carClass = statsobj.transform.FindChild("Car class").GetComponent<tk2dTextMesh>();
        statsbar.carLetterRank = statsobj.transform.FindChild("UI_Letter_Rank").FindChild("Text Rank").GetComponent<tk2dTextMesh>();

        return obj;
    }

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}
}

/*
 * Exposes a fuel bar's slider fill and timer label text as two properties, passing each get and
 * set straight to the referenced widgets.
 */
using UnityEngine;

public class UIFuelInfo : MonoBehaviour 
{
	[SerializeField]
	private UISliderNGUI uiSliderScript;
	
	[SerializeField]
	private UILabel uiFuelLabelScript;

    /// <summary>
    /// There is no range check here; the value goes to the slider as given.
    /// </summary>
    public float SliderValue
    {
        get
        {
            return uiSliderScript.sliderValue;
        }
        set
        {
            uiSliderScript.sliderValue = value;
        }
    }
    public string FuelTimer
    {
        get
        {
            return uiFuelLabelScript.text;
        }
        set
        {
            uiFuelLabelScript.text = value;
        }
    }


}

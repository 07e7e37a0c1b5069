/*
 * Shows the player level as label text and XP progress on a slider; the slider value is passed
 * straight to the widget.
 */
using UnityEngine;

public class UIXPInfo : MonoBehaviour 
{
	[SerializeField]
	private UISliderNGUI uiSliderScript;
	
	[SerializeField]
	private UILabel uiLevelLabelScript;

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
	
    /// <summary>
    /// Kept as an int so that Level reads back without parsing the label.
    /// </summary>
    private int level;
	public int Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
            uiLevelLabelScript.text = value.ToString();
        }
    }
}

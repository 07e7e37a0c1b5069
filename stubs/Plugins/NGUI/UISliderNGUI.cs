// Stand-in for NGUI's UISlider (renamed UISliderNGUI in this project beside EZ GUI's UISlider);
// it keeps its value.
using UnityEngine;

public class UISliderNGUI : MonoBehaviour
{
	public float sliderValue;
}

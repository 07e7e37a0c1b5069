// Stand-in for NGUI's UIAnchor (pins an object to a screen edge); no layout.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}

using UnityEngine;

/// <summary>Delegate for button events</summary>
public delegate void tk2dButtonPressedDelegate(tk2dButton button);

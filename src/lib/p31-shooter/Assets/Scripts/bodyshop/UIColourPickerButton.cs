/*
 * One colour cell in the picker. It tints its background and button states with its colour and
 * sizes its background, highlight and collider to the cell. On press it shows an enlarged selected
 * backing and outline and reports its colour and grid index. Awake asserts the main references,
 * sets placeholder magenta and hides the selected variant, with the outline one depth above the
 * selected background; OnEnable hides the variant again each time the object is re-enabled. The
 * picker sets Size, ColourPickerIndex, Colour and OnPressAction after it instantiates the button.
 */
using System;
using UnityEngine;

public class UIColourPickerButton : MonoBehaviour
{ 
    // GUI
    [SerializeField] private UIWidget backgroundUIScript = null;
    [SerializeField] private UIWidget highlightUIScript = null;

    [SerializeField] private UIWidget selectedBackgroundUIScript = null;
    [SerializeField] private UIWidget selectedOutlineUIScript = null;

    [SerializeField] private UIButtonNGUI buttonUIScript = null;
    [SerializeField] private BoxCollider boxCollider = null;

    /// <summary>
    /// Per-axis multiplier applied to the background scale while the button is pressed; (1.2, 1.2)
    /// on a 75x67 background gives a 90x80.4 selected backing and outline.
    /// </summary>
    [SerializeField] private Vector2 scaleOnPress = Vector2.zero;
    /// <summary>
    /// Depth given to the selected background; the outline gets one more so it draws on top of it.
    /// </summary>
    [SerializeField] private int targetDepthOnPress = 100;

    // Data
    public Vector2 ColourPickerIndex { get; set; }
    private Color colour = new Color();
    public Color Colour
    {
        get
        {
            return colour;
        }

        // Gives the background, the selected backing and the button's hover and pressed tints the
        // same colour, so the cell keeps its colour in every state.
        set
        {
            colour = value;
            backgroundUIScript.color = value;

            selectedBackgroundUIScript.color = value;

            buttonUIScript.hover = value;
            buttonUIScript.pressed = value;

            backgroundUIScript.color = value;
        }
    }

    private Vector2 size = new Vector2();
    public Vector2 Size
    {
        get
        {
            return size;
        }

        // The background, the highlight and the collider all take the cell size, so the clickable
        // area matches the visible cell.
        set
        {
            size = value;

            backgroundUIScript.transform.localScale = new Vector3(value.x, value.y, 0f);
            highlightUIScript.transform.localScale = new Vector3(value.x, value.y, 0f);

            boxCollider.size = new Vector3(value.x, value.y, 0f);
        }
    }

    // Events
    public Action<Color, Vector2> OnPressAction;

    // Tweens
    private float tweenDuration;

    #region Private Methods

    private void Initialize()
    {
        VerifySerializedFields();

        // Magenta marks a button whose colour was never assigned.
        Colour = Color.magenta;

        selectedOutlineUIScript.depth = targetDepthOnPress + 1;
        selectedOutlineUIScript.gameObject.active = false;
        // The outline stays white whatever the cell colour is.
        selectedOutlineUIScript.color = Color.white;

        selectedBackgroundUIScript.depth = targetDepthOnPress;
        selectedBackgroundUIScript.gameObject.active = false;
    }

    private void VerifySerializedFields()
    {
        DebugUtils.Assert(backgroundUIScript != null, "UIColourPickerButton does not have its backgroundUIScript set!");
        DebugUtils.Assert(highlightUIScript != null, "UIColourPickerButton does not have its highlightUIScript set!");
        DebugUtils.Assert(buttonUIScript != null, "UIColourPickerButton does not have its buttonUIScript set!");
        DebugUtils.Assert(boxCollider != null, "UIColourPickerButton does not have its boxCollider set!");
    }
    #endregion

    #region MonoBehaviour Lifecycle

    private void Awake()
    {
        Initialize();
    }

    private void OnEnable()
    {
        selectedOutlineUIScript.gameObject.active = false;
        selectedOutlineUIScript.color = Color.white;

        selectedBackgroundUIScript.gameObject.active = false;
    }

    /// <summary>
    /// Called with true on press and false on release: the selected variant shows while the button
    /// is held, and only a press reports the colour and index.
    /// </summary>
    private void OnPress(bool isDown)
    {
        ChangeButtonDepth(isDown);

        DebugUtils.Assert(OnPressAction != null, "UIColourPickerButton's OnPressAction is not set!");
        if (isDown && OnPressAction != null)
        {
            OnPressAction(Colour, ColourPickerIndex);
            ShowSelectedVariant(true);
        }
    }

    /// <summary>
    /// Shows or hides the enlarged selected backing and outline of this component...
    /// </summary>
    private void ChangeButtonDepth(bool willIncrease)
    {
        if (willIncrease)
        {
            ShowSelectedVariant(true);
        }
        else
        {
            ShowSelectedVariant(false);
        }
    }

    private void ShowSelectedVariant(bool isEnabled)
    {
        selectedOutlineUIScript.gameObject.active = isEnabled;
        selectedBackgroundUIScript.gameObject.active = isEnabled;

        // The selected size comes from the current background scale, so it matches the cell only
        // after Size has been set.
        Vector3 backingScale = backgroundUIScript.transform.localScale;

        if (isEnabled)
        {
            selectedOutlineUIScript.transform.localScale = new Vector3(backingScale.x * scaleOnPress.x, backingScale.y * scaleOnPress.y, 1f);
            selectedBackgroundUIScript.transform.localScale = new Vector3(backingScale.x * scaleOnPress.x, backingScale.y * scaleOnPress.y, 1f);
        }
        else
        {
            selectedOutlineUIScript.transform.localScale = new Vector3(backingScale.x, backingScale.y, 1f);
            selectedBackgroundUIScript.transform.localScale = new Vector3(backingScale.x, backingScale.y, 1f);
        }
    }
    #endregion
}

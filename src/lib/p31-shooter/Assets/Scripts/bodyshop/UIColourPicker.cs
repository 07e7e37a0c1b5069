/*
 * Lays out a grid of colour buttons with one column per serialized swatch and one row per colour
 * in that swatch. Each button press goes to ColourSelectedAction with the colour and its (swatch,
 * colour) index. On Start it checks its fields and creates a PaintGrid child offset half the grid
 * width to the left so the grid is centred horizontally. It then copies the swatch colours into
 * ColourSwatches and builds the columns and their buttons. ColourSelectedAction must hold its
 * handlers before Start, because each button copies the delegate's value when it is created.
 */
using System;
using UnityEngine;

public class UIColourPicker : MonoBehaviour
{
    [Serializable]
    private class ColourPickerSwatch
    {
        [SerializeField] private Color[] colours = null;

        public int ColourCount
        {
            get
            {
                return colours.Length;
            }
        }

        /// <summary>
        /// An out-of-range index returns magenta instead of throwing.
        /// </summary>
        public Color GetColourAtIndex(int index)
        {
            if (index >= 0 && index < ColourCount)
            {
                return colours[index];
            }

            return Color.magenta;
        }

        /// <summary>
        /// Creates and returns a copy of this colour swatch's array of colors...
        /// </summary>
        public Color[] CopyColours()
        {
            // The copy is made element by element, so writes to the returned array never reach the
            // serialized colours.
            int colourCount = colours.Length;
            Color[] coloursCopy = new Color[colourCount];

            for (int i = 0; i < colourCount; i++)
            {
                coloursCopy[i] = colours[i];
            }

            return coloursCopy;
        }
    }

    // Assets
    [SerializeField] private GameObject buttonPrefab = null;

    // Config
    [SerializeField] private Vector2 gridSize = Vector2.zero;
    [SerializeField] private ColourPickerSwatch[] swatches = null;

    // Events
    public Action<Color, Vector2> ColourSelectedAction;

    // GUI
    private Transform gridTransform;

    #region Public Methods
    /// <summary>
    /// Set once in Initialize; each inner array holds one swatch's colours in row order.
    /// </summary>
    public Color[][] ColourSwatches
    {
        get;
        private set;
    }
    #endregion

    #region Private  Methods
    /// <summary>
    /// Creates and returns a copy of the swatch array...
    /// </summary>
    private Color[][] CopyColourSwatches()
    {   
        int swatchCount = swatches.Length;
        Color[][] swatchColourArrays = new Color[swatchCount][];

        for (int i = 0; i < swatchCount; i++)
        {
            swatchColourArrays[i] = swatches[i].CopyColours();
        }

        return swatchColourArrays;
    }

    private void Initialize()
    {
        VerifySerializeFields();
        
        GameObject grid = new GameObject("PaintGrid");
        grid.layer = gameObject.layer;
        grid.transform.parent = transform;
        // Columns grow rightwards from this origin and buttons grow downwards, so the grid spans x
        // from -width/2 to width/2 and y from height down to 0.
        grid.transform.localPosition = new Vector3(gridSize.x * -0.5f, gridSize.y, 0f);
        grid.transform.localScale = Vector3.one;

        gridTransform = grid.transform;

        ColourSwatches = CopyColourSwatches();

        CreateSwatches();
    }

    private void VerifySerializeFields()
    {
        DebugUtils.Assert(buttonPrefab != null, "UIColourPicker does not have its buttonPrefab set!");

        if (swatches == null)
        {
            DebugUtils.Assert(false, "UIColourPicker does not have its swatches set!");
        }
        else
        {
            DebugUtils.Assert(swatches.Length > 0, "UIColourPicker must have at least one swatch set!");
        }
    }

    private void CreateSwatches()
    {
        int swatchCount = swatches.Length;

        // Columns share the width evenly, rounded up: gridSize (300, 200) with 4 swatches gives
        // 75x200 columns, while 7 swatches give 300/7 ≈ 42.86, rounded to 43, so the grid ends up
        // 301 wide.
        Vector2 swatchSize = new Vector2(Mathf.CeilToInt(gridSize.x / swatchCount),
                                         Mathf.CeilToInt(gridSize.y));

        for (int i = 0; i < swatchCount; i++)
        {
            GameObject swatch = new GameObject("Swatch");
            swatch.layer = gameObject.layer;
            swatch.transform.parent = gridTransform;
            swatch.transform.localPosition = Vector3.right * i * swatchSize.x;
            swatch.transform.localScale = Vector3.one;

            ColourPickerSwatch colourPickerSwatch = swatches[i];

            CreatePaintButtons(colourPickerSwatch, i, swatchSize, swatch.transform);
        }
    }

    private void CreatePaintButtons(ColourPickerSwatch swatch, int swatchIndex, Vector2 swatchSize, Transform parentTransform)
    {
        int paintCount = swatch.ColourCount;

        // Rows share the column height, rounded up: a 200-tall column with 3 colours gives rows 67
        // high (200/3 ≈ 66.67).
        Vector2 paintSize = new Vector2(Mathf.CeilToInt(swatchSize.x),
                                         Mathf.CeilToInt(swatchSize.y / paintCount));

        for (int i = 0; i < paintCount; i++)
        {
            GameObject paintButton = (GameObject)Instantiate(buttonPrefab);
            paintButton.transform.parent = parentTransform;
            paintButton.transform.localScale = Vector3.one;
            paintButton.transform.localPosition = Vector3.down * i * paintSize.y;
            // Adds half a cell right and down so the button's centre sits in the middle of its
            // cell; with 75x67 cells, button 1 is centred at (37.5, -100.5).
            paintButton.transform.localPosition += new Vector3(paintSize.x * 0.5f, paintSize.y * -0.5f);

            UIColourPickerButton paintButtonScript = paintButton.GetComponent<UIColourPickerButton>();
            DebugUtils.Assert(paintButtonScript != null, "Cannot find UIColourPickerButton component of paint button at index: " + i);

            // Combining delegates copies ColourSelectedAction's current invocation list, so
            // handlers added to it later do not reach this button.
            paintButtonScript.OnPressAction += ColourSelectedAction;

            paintButtonScript.Size = paintSize;
            // x is the swatch (column) index and y the colour (row) index, both stored as floats.
            paintButtonScript.ColourPickerIndex = new Vector2(swatchIndex, i);

            Color colour = swatch.GetColourAtIndex(i);
            // Alpha is forced to 1 so every button is opaque, whatever alpha the inspector colour
            // has.
            colour.a = 1f;
            paintButtonScript.Colour = colour;
        }
    }
    #endregion

    #region MonoBehaviour Lifecycle
    /// <summary>
    /// Start runs after every Awake in the scene, so handlers attached to ColourSelectedAction
    /// during Awake are already in place when the buttons copy it.
    /// </summary>
    private void Start()
    {
        Initialize();
    }
    #endregion
}

using UnityEngine;

/// <summary>
/// Manager that swaps texture sets by screen resolution; this build ships one texture set, so it has nothing to swap.
/// </summary>
public class BRATEVELTextureSwapper : MonoBehaviour
{
}

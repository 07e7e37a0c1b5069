using UnityEngine;

/// <summary>
/// Base class of the game's own scene components.
/// </summary>
public class BRATEVELComponent : MonoBehaviour
{
}

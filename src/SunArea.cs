using UnityEngine;

/// <summary>
/// Marks a place of the sun; SunManager points the sun shafts at the nearest one.
/// </summary>
public class SunArea : MonoBehaviour
{
}

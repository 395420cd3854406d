using UnityEngine;

/// <summary>
/// Marks a collider that the helper warns the player about.
/// </summary>
public class Hidden : MonoBehaviour
{
}

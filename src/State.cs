/*
 * Serializable pair of a 2D offset and a time.
 */
using UnityEngine;

[System.Serializable]
public struct State {
    public Vector2 offset;
    public float time;
}

/*
 * Holds an on/off flag whose setter fires onActive or onDeactive only when the value changes, so
 * assigning the same value again stays silent.
 */
using UnityEngine;
using UnityEngine.Events;

public class Trigger : MonoBehaviour {
    public UnityEvent onActive;
    public UnityEvent onDeactive;

    private bool _active;

    public bool active {
        get {
            return _active;
        }
        set {
            if (_active != value) {
                if (value && onActive != null) {
                    onActive.Invoke();
                }
                if (!value && onDeactive != null) {
                    onDeactive.Invoke();
                }
            }
            _active = value;
        }
    }
}

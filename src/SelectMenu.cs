/*
 * Moves the keyboard selection through the child buttons with the up and down arrows, wrapping at
 * both ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectMenu : MonoBehaviour {

    private Button[] buttons;
    private int sel;
    private bool firstFrame;

    // Use this for initialization
    private void OnEnable () {
        buttons = GetComponentsInChildren<Button>();
        // The button list is rebuilt on each enable, and the first frame reselects sel, which
        // keeps its value across enables.
        firstFrame = true;
    }

    private void OnDisable() {
    }

    // Update is called once per frame
    private void Update () {
        int dir = 0;
        if (Input.GetKeyDown(KeyCode.UpArrow)) {
            dir = -1;
        }
        if (Input.GetKeyDown(KeyCode.DownArrow)) {
            dir = 1;
        }
        // Mathf.Repeat wraps the index: with 3 buttons, Up at 0 gives -1, which becomes 2.
        sel = (int)Mathf.Repeat(sel + dir, buttons.Length);
        if (firstFrame || dir != 0) {
            EventSystem.current.SetSelectedGameObject(null);
            buttons[sel].Select();
        }
        firstFrame = false;
    }
}

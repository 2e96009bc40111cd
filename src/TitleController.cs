/*
 * Starts the first level when the A button is pressed.
 */
using UnityEngine;

public class TitleController : MonoBehaviour {
   
    public void Update() {
        if (Input.GetButtonDown("XB_A_BTN")) {
            AppManager.TransitionTo("Level_1");
        }
    }
}

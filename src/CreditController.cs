/*
 * Returns from the credits to the title screen when the A button is pressed, or on its own after a
 * coroutine started in Start waits timeToTransition seconds.
 */
using System.Collections;
using UnityEngine;

public class CreditController : MonoBehaviour {
    private float timeToTransition = 5;
    public void Start() {
        StartCoroutine(DelayedTransition());
    }

    public void Update() {
        if (Input.GetButtonDown("XB_A_BTN")) {
            AppManager.TransitionTo("Title Screen");
        }
    }

    private IEnumerator DelayedTransition() {
        yield return new WaitForSeconds(timeToTransition);
        AppManager.TransitionTo("Title Screen");
    }
}

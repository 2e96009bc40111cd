/*
 * Makes the camera follow the player singleton each LateUpdate, adding a random shake offset that
 * Shake coroutines renew once per frame for their duration.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayerCamera : Singleton<PlayerCamera> {

    public Vector3 ShakeOffset { get; private set; }

    public void LateUpdate() {
        if (Singleton<PlayerController>.Exists) {
            // Places the camera 10 units back along z so the player's plane is in view. This runs
            // in LateUpdate, after the player has moved this frame.
            transform.position = Singleton<PlayerController>.Active.transform.position + ShakeOffset + Vector3.forward * -10;
        }
    }

    public void Shake(float duration, float magnitude) {
        StartCoroutine(ShakeRoutine(duration, magnitude));
    }

    /// <summary>
    /// ShakeOffset goes back to zero after the loop unless a newer shake has set its own offset.
    /// </summary>
    private IEnumerator ShakeRoutine(float duration, float magnitude) {
        Vector3 originalPos = transform.localPosition;

        float elapsed = 0.0f;
        Vector3 offset = Vector3.zero;

        // A duration of 0, as the laser uses, still runs the loop once, giving a single frame of
        // offset.
        while(elapsed <= duration) {
            float x = UnityEngine.Random.Range(-1f, 1f) * magnitude;
            float y = UnityEngine.Random.Range(-1f, 1f) * magnitude;

            ShakeOffset = offset = new Vector3(x, y, 0);

            elapsed += Time.deltaTime;

            yield return null;
        }
        if (ShakeOffset == offset) {
            ShakeOffset = Vector3.zero;
        }
    }
}

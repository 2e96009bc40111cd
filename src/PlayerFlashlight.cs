/*
 * Makes non-trigger colliders that enter this trigger visible through their Visibility component.
 * Nothing here hides them again.
 */
using UnityEngine;

public class PlayerFlashlight : MonoBehaviour {
    public void OnTriggerEnter2D(Collider2D collision) {
        if (collision.isTrigger) {
            return;
        }
        var vis = collision.gameObject.GetComponent<Visibility>();
        if (vis != null) {
            vis.SetVisibility(true);
        }
    }
}

using UnityEngine;

/// <summary>
/// Hidden in the dark until something lights it.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class Visibility : MonoBehaviour {
    private SpriteRenderer spriteRenderer;

    private void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        SetVisibility(false);
    }

    public void SetVisibility(bool isVisible) {
        spriteRenderer.enabled = isVisible;
    }
}

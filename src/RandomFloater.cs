using UnityEngine;

/// <summary>
/// The gun beside a character: drifts between random spots near where it started and turns to aim.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class RandomFloater : MonoBehaviour {
    [SerializeField]
    private float floatRange = 0.1f;
    [SerializeField]
    private float floatSpeed = 2f;
    [SerializeField]
    private Sprite megaSprite;

    private SpriteRenderer spriteRenderer;
    private Sprite normalSprite;
    private Vector3 startPosition;
    private Vector3 floatTarget;

    private void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        normalSprite = spriteRenderer.sprite;
        startPosition = transform.localPosition;
        floatTarget = startPosition;
    }

    public void Update() {
        // A new spot is picked once the last one is nearly reached.
        if (Vector3.Distance(transform.localPosition, floatTarget) < 0.01f) {
            floatTarget = startPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * floatRange;
        }
        transform.localPosition = Vector3.Lerp(transform.localPosition, floatTarget, floatSpeed * Time.deltaTime);
    }

    /// <summary>
    /// The sprite points along +y, hence the 90-degree offset.
    /// </summary>
    public void Aim(Vector3 direction) {
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle - 90);
    }

    public void AimAt(Vector3 position) {
        Aim(position - transform.position);
    }

    public void SetAsMega(bool isMega) {
        spriteRenderer.sprite = isMega ? megaSprite : normalSprite;
    }
}

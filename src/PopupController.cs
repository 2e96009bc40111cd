/*
 * Hidden ambusher that reveals itself when a player enters its trigger and charges in a straight
 * line fixed at that moment. Leaving the trigger stops and hides it. Touching the player with its
 * solid collider deals damage and knocks the player back along the charge direction, then stops
 * and hides it. Update reapplies velocity every frame, so physics pushes don't carry over.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class PopupController : MonoBehaviour {

    [SerializeField]
    private float movementSpeed = 5;

    [SerializeField]
    private GameObject activeVisual;

    [SerializeField]
    private GameObject hiddenVisual;

    public Rigidbody2D rigidbody;

    public bool IsRunning { get; private set; }
    public Vector3 RunDirection { get; private set; }

    [SerializeField]
    private float damageAmount = 40;

    [SerializeField]
    private float knockBackStrength = 10;

    private void Awake()
    {
        IsRunning = false;
        RunDirection = Vector3.zero;
        rigidbody = GetComponent<Rigidbody2D>();
        // Frozen rotation keeps collisions from spinning the body.
        rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
    }

    public void Start()
    {
        SetVisiblity(false);
    }

    public void Update()
    {
        if (IsRunning) {
            rigidbody.velocity = (RunDirection * movementSpeed);
        } else {
            rigidbody.velocity = Vector2.zero;
        }
    }

    public void SetVisiblity(bool isVisible)
    {
        activeVisual.SetActive(isVisible);
        hiddenVisual.SetActive(!isVisible);
    }

    public void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag == "Player") {
            SetVisiblity(true);
            // Direction is sampled once per entry and not tracked, so a player who sidesteps can
            // avoid the charge.
            RunDirection = (collision.transform.position - transform.position).normalized;
            IsRunning = true;
        }
    }

    public void OnTriggerExit2D(Collider2D collision) {
        if (collision.gameObject.tag == "Player") {
            IsRunning = false;
            SetVisiblity(false);
        }
    }

    public void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject.tag == "Player") {
            var player = collision.gameObject.GetComponent<PlayerController>();
            if (player != null) {
                player.Damage(damageAmount);
                player.KnockBack(knockBackStrength, RunDirection);
                SetVisiblity(false);
                IsRunning = false;
            }
        }
    }
}

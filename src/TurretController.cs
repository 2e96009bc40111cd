/*
 * Stationary turret that detects the player through a trigger CircleCollider2D sized to
 * fireRadius. While the player stays inside, it fires a projectile along facingDirection every
 * fireRate seconds and turns its four-way animation toward them. The required Health's death event
 * spawns an optional particle and destroys the turret.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
[RequireComponent(typeof(CircleCollider2D))]
public class TurretController : MonoBehaviour
{
    [Header("Shooting")]
    [SerializeField]
    private float fireRate = 0.25f;
    [SerializeField]
    private float fireRadius = 2;
    [SerializeField]
    private float fireDamage = 3;
    [SerializeField]
    private Projectile projectilePrefab;
    [SerializeField]
    private Transform projectileSpawn;

    public Transform Player { get; private set; }

    private Health health;
    private CircleCollider2D collider;
    public ParticleSystem deathParticle;

    public Vector3 facingDirection;

    private int direction;
    private float fireCounter;

    public bool IsPlayerInRange { get; private set; }

    public Animator Animator { get; private set; }

    private void OnValidate()
    {
        // Runs in the editor so every trigger circle follows fireRadius; non-trigger circles keep
        // their size as the solid body.
        var cols = this.GetComponents<CircleCollider2D>();
        foreach (CircleCollider2D col in cols) {
            if (col.isTrigger) {
                col.radius = fireRadius;
            }
        }
    }

    private void Awake()
    {
        health = GetComponent<Health>();
        health.EventDeath += OnDeath;

        var cols = this.GetComponents<CircleCollider2D>();
        foreach (CircleCollider2D col in cols) {
            if (col.isTrigger) {
                // With several trigger circles, the last one is kept.
                collider = col;
                collider.radius = fireRadius;
            }
        }

        this.facingDirection = Vector3.up;
        this.Animator = this.GetComponent<Animator>();
    }

    public void OnDeath()
    {
        if (deathParticle != null) {
            var clone = GameObject.Instantiate(deathParticle);
            clone.transform.position = transform.position;
            Destroy(clone.gameObject, 1f);
        }

        Destroy(gameObject);
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (fireCounter > 0) {
            fireCounter -= Time.deltaTime;
        } else if (IsPlayerInRange) {

            // Fire
            fireCounter = fireRate;

            // Firing comes before AimAt in the same frame, so the shot uses the facing from the
            // previous frame.
            var clone = GameObject.Instantiate(projectilePrefab, projectileSpawn.position, projectileSpawn.rotation);
			clone.Aim(facingDirection);

			Physics2D.IgnoreCollision(clone.GetComponent<Collider2D>(), GetComponent<Collider2D>());
        }

        // Each frame passes the current sprite's texture to the material's _tex property; reading
        // sprite.material gives this renderer its own material instance.
        var sprite = GetComponentInChildren<SpriteRenderer>();
        if (sprite != null) {
            sprite.material.SetTexture("_tex", sprite.sprite.texture);
        }

        // Player is set on trigger entry and cleared on exit, so aiming stops with the last facing
        // kept.
        if (Player != null) {
            AimAt(Player.position);
        }
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player") {
            IsPlayerInRange = true;
            Player = collision.gameObject.transform;
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player") {
            IsPlayerInRange = false;
            Player = null;
        }
    }

    public void AimAt(Vector3 position)
    {
        Aim(position - transform.position);
    }

    public void Aim(Vector3 direction)
    {
        // A zero vector stays zero, which the direction check maps to down.
        direction.Normalize();
        facingDirection = direction;

        this.CheckAndUpdateAnimDirection(direction, false);
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, fireRadius);
    }

    /// <summary>
    /// Same mapping as the family members: 0 up, 1 down, 2 right, 3 left, with ties going vertical.
    /// </summary>
    public void CheckAndUpdateAnimDirection(Vector3 targeting, bool force)
    {
        if (Mathf.Abs(targeting.x) > Mathf.Abs(targeting.y)) {
            if (targeting.x > 0) {
                this.SetAnimDirection(2, force);
            } else {
                this.SetAnimDirection(3, force);
            }
        } else {
            if (targeting.y > 0) {
                this.SetAnimDirection(0, force);
            } else {
                this.SetAnimDirection(1, force);
            }
        }
    }

    /// <summary>
    /// Only a changed direction, or a forced call, sends the ChangeDir trigger.
    /// </summary>
    public void SetAnimDirection(int direction, bool force)
    {
        if (this.direction != direction || force) {
            this.direction = direction;
            Animator.SetInteger("Direction", direction);
            Animator.SetTrigger("ChangeDir");
        }
    }
}

/*
 * A straight-flying shot. Aim or AimAt turns it, and Update drives it along its local up at
 * movementSpeed. It explodes on its first collision, damaging anything with IDamagable, or after
 * lifetime seconds. Explode spawns an optional death particle that is destroyed a second later.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Projectile : MonoBehaviour {
    [SerializeField]
    private DirectionalAnim directionalAnim;
    private Rigidbody2D rigidbody;
    [SerializeField]
    private float movementSpeed = 1;
    [SerializeField]
    private float damageAmount = 20;
    [SerializeField]
    private float lifetime = 3;
    public ParticleSystem deathParticle;
    private ParticleSystem particle;

    public void Awake() {
        rigidbody = GetComponent<Rigidbody2D>();
        StartCoroutine(ExplodeAfter(lifetime));
    }

    private IEnumerator ExplodeAfter(float delay) {
        yield return new WaitForSeconds(delay);
        Explode();
    }

    public void Update() {
        rigidbody.velocity = transform.up * movementSpeed;
        directionalAnim.UpdateDirection(rigidbody.velocity.normalized, false);
    }

    public void OnCollisionEnter2D(Collision2D collision) {
        var damagable = collision.gameObject.GetComponent<IDamagable>();
        if (damagable != null) {
            damagable.Damage(damageAmount);
        }
        Explode();
    }

    public void Explode() {
        if (deathParticle != null) {
            var part = Instantiate(deathParticle);
            part.transform.position = transform.position;
            Destroy(part.gameObject, 1);
        }
        Destroy(gameObject);
    }

    public void AimAt(Vector3 position) {
        Aim(position - transform.position);
    }

    public void Aim(Vector3 direction) {
        direction.Normalize();
        
        // The sprite points along its up axis, hence the 90-degree correction. Aiming at (1, 0)
        // gives an angle of 0 and a z rotation of -90, which turns up onto +x.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle - 90);
    }
}

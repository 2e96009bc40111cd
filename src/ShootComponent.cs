/*
 * Fires projectiles at a point when it lies within fireRadius, at most once per fireRate seconds.
 * The cooldown only counts down inside ShootAt, so it passes only on frames a caller invokes it,
 * and a shot comes on the first call after it reaches zero.
 */
using UnityEngine;

public class ShootComponent : MonoBehaviour {

    [Header("Shooting")]
	[SerializeField]
	private float fireRate = 0.25f;
    private float fireCounter;
	[SerializeField]
	private float fireRadius = 2;

    [SerializeField]
    private Projectile projectilePrefab;

    [SerializeField]
    private DirectionalAnim directionalAnim;

    [SerializeField]
    private Vector2 offset;

    public void ShootAt(Vector3 position)
    {
        var isInRange = Vector3.Distance(transform.position, position) < fireRadius;
        if (fireCounter > 0) {
            fireCounter -= Time.deltaTime;
        } else if (isInRange){

            // Fire
            fireCounter = fireRate;

            var clone = GameObject.Instantiate(projectilePrefab);            
            // The muzzle offset runs along the DirectionalAnim's facing axes, and the projectile
            // then ignores the shooter's own collider.
            clone.transform.position = transform.position + directionalAnim.Right*offset.x + directionalAnim.Forward * offset.y;
            clone.Aim((position - transform.position).normalized); 

			Physics2D.IgnoreCollision(clone.GetComponent<Collider2D>(), GetComponent<Collider2D>());
        }
    }
}

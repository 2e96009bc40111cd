/*
 * Drives an enemy that wanders around its spawn point until it spots a player, then chases and
 * shoots it. Update branches three ways. While a Wait coroutine runs, it only stops the walk
 * animation. With a target, it closes to stoppingDistance and hands firing to ShootComponent.
 * Otherwise it steps toward a random wander point, picks a new one on arrival or when stuck, and
 * scans for players with CheckForTarget. Death comes from the required Health component's event,
 * subscribed in Awake.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Health))]
[RequireComponent(typeof(DirectionalAnim))]
public class AgentController : MonoBehaviour {

    private DirectionalAnim directionalAnim;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Rigidbody2D rigidbody;

    [SerializeField]
    private float wonderRange = 3;

    [SerializeField]
    private float movementSpeed = 3;

    [SerializeField]
    private float stoppingDistance = 10;

    [SerializeField]
    private float targetRadius = 3;

    /// <summary>
    /// initialPosition is the fixed centre of the wander area. targetPosition is the current wander
    /// point; it starts at the spawn, so the first frame counts as arrived and picks a real point.
    /// </summary>
    private Vector3 initialPosition;
    private Vector3 targetPosition;

    public bool IsWaiting { get; private set; }
    public bool IsMoving { get; private set; }

    public ParticleSystem deathParticle;

    private PlayerController target;
    [SerializeField]
    private LayerMask targetLayerMask;
    [SerializeField]
    private ShootComponent shoot;

    private Health health;

    private Vector3 lastPosition;
    /// <summary>
    /// Seconds spent moving less than half the expected per-frame step; reset when progress resumes
    /// or a new point is chosen.
    /// </summary>
    private float stuckCounter;

    private void Awake()
    {
        initialPosition = transform.position;
        directionalAnim = GetComponent<DirectionalAnim>();
        targetPosition = transform.position;

        health = GetComponent<Health>();
        health.EventDeath += OnDeath;
    }

    /// <summary>
    /// The particle clone is destroyed one second later, on its own timer, while the agent is
    /// destroyed at once.
    /// </summary>
    private void OnDeath()
    {
        if (deathParticle != null) {
            var clone = GameObject.Instantiate(deathParticle);
            clone.transform.position = transform.position;
            Destroy(clone.gameObject, 1f);
        }

        Destroy(gameObject);
    }

    public void Update()
    {
        if (!IsWaiting) {
            if (target != null) {
                var dir = (target.transform.position - transform.position).normalized;
                var dist = Vector3.Distance(transform.position, target.transform.position);

                // Inside stoppingDistance the agent holds position but keeps shooting and facing
                // the target.
                if (dist > stoppingDistance) {
                    SetIsMoving(true);
                    rigidbody.MovePosition(transform.position + dir*movementSpeed*Time.deltaTime);
                } else {
                    SetIsMoving(false);
                }

                shoot.ShootAt(target.transform.position);
                directionalAnim.UpdateDirection(dir, false);
            } else {
                SetIsMoving(true);

                // Moving at less than half its speed counts as being stuck. After a second of
                // that, a new wander point is chosen.
                if (Vector3.Distance(lastPosition, transform.position) < movementSpeed * Time.deltaTime * 0.5f) {
                    stuckCounter += Time.deltaTime;
                } else {
                    stuckCounter = 0;
                }

                lastPosition = transform.position;

                var direction = (targetPosition - transform.position).normalized;
                // The step is capped at the remaining distance so the agent doesn't overshoot the
                // point: with movementSpeed 3 and a 0.02 s frame the full step is 0.06, but a
                // point 0.05 away yields a 0.05 step.
                var movement = Mathf.Min(Vector3.Distance(transform.position, targetPosition),
                    Vector3.Distance(transform.position, transform.position + direction * movementSpeed * Time.deltaTime));

                rigidbody.MovePosition(transform.position + direction * movement);
                directionalAnim.UpdateDirection(direction, false);
                if (Vector3.Distance(targetPosition, transform.position) < 0.2f || stuckCounter > 1f) {
                    // Picks a point in a square of side 2 × wonderRange around the spawn; with
                    // wonderRange 3 and a spawn at (5, 5), x and y fall in [2, 8]. The Wait
                    // coroutine then pauses wandering for 0.2 to 1 second.
                    targetPosition = new Vector3(UnityEngine.Random.Range(-1f, 1f) * wonderRange, UnityEngine.Random.Range(-1f, 1f) * wonderRange, 0);
                    targetPosition += initialPosition;
                    stuckCounter = 0;
                    StartCoroutine(Wait());
                }

                CheckForTarget();
            }
        } else {
            SetIsMoving(false);
        }

    }

    private void CheckForTarget()
    {
        var cols = Physics2D.OverlapCircleAll(transform.position, targetRadius, targetLayerMask);

        foreach (Collider2D col in cols) {
            if (col.tag == "Player") {
                var pController = col.GetComponent<PlayerController>();
                if (pController != null) {
                    target = pController;
                }
            }
        }
    }

    private IEnumerator Wait()
    {
        IsWaiting = true;
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 1));
        IsWaiting = false;
    }

    /// <summary>
    /// Pushes the flag to the animator only when it changes; with no animator assigned, IsMoving
    /// stays at its initial false.
    /// </summary>
    public void SetIsMoving(bool isMoving)
    {
        if (animator != null) {
            if (IsMoving != isMoving) {
                IsMoving = isMoving;
                animator.SetBool("IsMoving", isMoving);
                directionalAnim.SetDirty();
            }
        }
	}

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, targetRadius);
    }
}

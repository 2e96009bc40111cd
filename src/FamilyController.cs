/*
 * Runs a family member as a three-state machine polled in Update. Lost members scan for a nearby
 * player and join it. Found members ease toward the slot the player gives their FamilyMember and
 * face that way. While shooting, they also cast a laser that damages what it hits on a cooldown.
 * Taken members float upward and shrink until GameManager respawns them through Spawn, which
 * returns them to Lost; Take is the only path from Found to Taken.
 */
using UnityEngine;

public class FamilyController : MonoBehaviour {

    public enum State {
        Lost, // Player needs to find this family member
        Found,
        Taken // Another family leader has taken this family member
    }

    [SerializeField]
    private FamilyMember _member;

    public State ActiveState { get; private set; }
    public bool IsFound { get; private set; }
    public FamilyMember Member { get { return _member; } }

    public Animator Animator { get; private set; }

    public bool IsShooting { get; private set; }
    /// <summary>
    /// Laser origin: the floater when one is assigned, otherwise the member itself.
    /// </summary>
    public Vector3 ProjSpawnPosition {
        get {
            if (ProjFloater != null) {
                return ProjFloater.transform.position;
            }

            return transform.position;
        }
    }

    public Vector3 ProjSpawnRotation {
        get {
            if (ProjFloater != null) {
                return ProjFloater.transform.eulerAngles;
            }

            return transform.eulerAngles;
        }
    }

    public Rigidbody2D rigidbody;

    public LayerMask findLayerMask;
    public float findDistance = 3;

    [SerializeField]
    private float _movementSpeed = 10;

    [SerializeField]
    private LineSprite lazerSprite;

    [SerializeField]
    private RandomFloater _projFloater;
    public RandomFloater ProjFloater {
        get { return _projFloater; }
    }

    /// <summary>
    /// Set by StartShooting and read each Found frame; fireCounter is the time left before the next
    /// damage tick.
    /// </summary>
    private float fireCounter;
    private float fireRate;
    private float fireDamage;
    private Vector3 fireDirection;
    private float fireDistance;
    private LayerMask fireMask;

    private Vector3 facingDirection;
    private int direction; // Animation direction

    public void Awake ()
    {
        IsFound = false;

        Animator = GetComponent<Animator>();

        rigidbody = GetComponent<Rigidbody2D>();
        rigidbody.freezeRotation = true;

        ActiveState = State.Lost;

        facingDirection = Vector3.up;
        // Forced because direction starts at 0, the same index as up, so an unforced call would
        // never reach the animator.
        this.CheckAndUpdateAnimDirection(facingDirection, true);
    }

    public void Update()
    {
        switch (ActiveState) {
            case State.Lost:
                Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, findDistance, findLayerMask);
                foreach(Collider2D col in cols) {
                    if (col != null && col.tag == "Player") {
                        var pController = col.GetComponent<PlayerController>();
                        if (pController != null) {
                            // Make a note that a member has been found
                            IsFound = true;
                            pController.OnFamilyMemberJoin(this);
                            ActiveState = State.Found;
                        }
                    }
                }
                break;

            case State.Found:
                var move = Vector3.zero;
                var target = Vector3.zero;
                // Without an active player, move and target stay zero, so the member eases toward
                // the world origin and keeps its previous facing.
                if (Singleton<PlayerController>.Exists) {
                    move = (Singleton<PlayerController>.Active.GetFamilyMemberPosition(_member) - transform.position).normalized;
                    target = Singleton<PlayerController>.Active.GetFamilyMemberPosition(_member);
                }

                if (move != Vector3.zero) {
                    facingDirection = move;
                }

                if (ProjFloater != null) {
                    ProjFloater.Aim(facingDirection);
                }

                this.CheckAndUpdateAnimDirection(facingDirection, false);
                // Lerp covers a fixed fraction of the remaining gap each frame. With
                // _movementSpeed 10 and a 0.02 s frame that is 20%, giving an eased approach; at
                // 0.1 s or more per frame the fraction clamps to 1 and the member lands on the
                // slot.
                rigidbody.MovePosition(Vector3.Lerp(transform.position, target, _movementSpeed * Time.deltaTime));
                if (IsShooting) {
                    // The beam ends at the first collider in fireMask within fireDistance, or at
                    // full length when nothing is hit.
                    var hit = Physics2D.Raycast(ProjSpawnPosition, fireDirection, fireDistance, fireMask);
                    if (hit.collider != null) {
                        lazerSprite.start = ProjSpawnPosition;
                        lazerSprite.target = hit.point;

                        if (fireCounter <= 0) {
                            // Damage
                            fireCounter = fireRate;

                            var health = hit.collider.GetComponent<IDamagable>();
                            if (health != null) {
                                health.Damage(fireDamage);
                            }
                        }
                    } else {
                        lazerSprite.start = ProjSpawnPosition;
                        lazerSprite.target = ProjSpawnPosition + fireDirection*fireDistance;
                    }
                } else {
                    lazerSprite.gameObject.SetActive(false);
                }

                // Counts down on every Found frame, shooting or not, so after a pause the first
                // hit damages at once.
                fireCounter -= Time.deltaTime;
                break;

            case State.Taken:
                transform.position += Vector3.up * _movementSpeed * Time.deltaTime;
                // Scale shrinks by 1% per frame; from (1, 1, 1) the squared magnitude drops below
                // 0.1 after about 169 frames, when the respawn is requested and Spawn restores
                // scale one.
                transform.localScale = Vector3.Scale(transform.localScale, Vector3.one * 0.99f);

                if (transform.localScale.sqrMagnitude < 0.1f && Singleton<GameManager>.Exists) {
                    Singleton<GameManager>.Active.RespawnFamilyMember(this);
                }
                break;
        }
    }

    /// <summary>
    /// Only a Found member can be taken; it is removed from the player's family and its laser is
    /// switched off.
    /// </summary>
    public void Take()
    {
        if (ActiveState == State.Found) {
            ActiveState = State.Taken;

            Singleton<PlayerController>.Active.OnFamilyMemberLeave(this);
            CancelShooting();
        }
    }

    public void Spawn(Vector3 position)
    {
        ActiveState = State.Lost;
        transform.position = position;
        transform.localScale = Vector3.one;
    }

    public void StartShooting(Vector3 direction, float distance, LayerMask layermask)
    {
        lazerSprite.gameObject.SetActive(true);

        fireDirection = direction;
        fireDistance = distance;
        fireMask = layermask;

        IsShooting = true;

        if (ProjFloater != null) {
            ProjFloater.Aim(direction);
        }
    }

    /// <summary>
    /// Reuses the distance and mask from the last StartShooting call, so one must come first for
    /// the beam to have any length.
    /// </summary>
    public void ShootTowards(Vector3 position)
    {
        this.StartShooting((position - transform.position).normalized, fireDistance, fireMask);
    }

    public void CancelShooting()
    {
        lazerSprite.gameObject.SetActive(false);
        IsShooting = false;
    }

    /// <summary>
    /// Maps a vector to four animation indices: 0 up, 1 down, 2 right, 3 left. The axis with the
    /// larger magnitude wins and ties go vertical, so (1, -1) gives 1.
    /// </summary>
    public void CheckAndUpdateAnimDirection(Vector3 targeting, bool force) {
        if (Mathf.Abs(targeting.x) > Mathf.Abs(targeting.y)) {
			if (targeting.x > 0) {
				this.SetAnimDirection (2, force);
			} else {
				this.SetAnimDirection (3, force);
			}
		} else {
			if (targeting.y > 0) {
				this.SetAnimDirection (0, force);
			} else {
				this.SetAnimDirection (1, force);
			}
		}
    }

    /// <summary>
    /// ChangeDir fires only on a real change unless forced, so repeated calls with the same
    /// direction don't restart the animation.
    /// </summary>
    public void SetAnimDirection(int direction, bool force)
	{
		if (this.direction != direction || force) {
			this.direction = direction;
			Animator.SetInteger ("Direction", direction);
			Animator.SetTrigger ("ChangeDir");
		}
	}

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, findDistance);
    }
}

/*
 * Drives the player character: twin-stick movement and aiming from XBInput, a hitscan laser that
 * damages what a raycast hits at a fixed rate, and knockback that suspends control. It also keeps
 * the family members who follow and shoot with the player. Update first sets velocity and aims the
 * floater and animator. It then either fires the laser and sends every family member at the same
 * hit point, or cancels their shooting. Family joins and leaves update a member-type set and a
 * controller list, raise the events PlayerHealth listens to, and pass the family size to
 * AudioManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(LineRenderer))]
[RequireComponent(typeof(Animator))]
public class PlayerController : Singleton<PlayerController> {
    [SerializeField]
    private RandomFloater _projFloater;
    [SerializeField]
    private PlayerHealth health;

    [SerializeField]
    private float movementSpeed = 1f;
    [SerializeField]
    private float rotationSpeed = 90f;

    [Header("Targeting")]
    [SerializeField]
    private float maxTargetDistance = 10;
    [SerializeField]
    private LayerMask targetLayerMask;

    [SerializeField]
    private float fireDamage = 3;
    [SerializeField]
    private float fireRate = 0.25f;
    /// <summary>
    /// Counts down to the next laser damage tick. It is reset to fireRate on each tick and
    /// decremented at the end of Update.
    /// </summary>
    private float fireCounter;

    /// <summary>
    /// Cleared by MegaShootAbility while its burst runs. While it is false, the look stick no
    /// longer fires the laser.
    /// </summary>
    private bool isLazerActive = true;
    [SerializeField]
    private float lazerShake = 0.005f;

    [Header("Shooting")]
    [SerializeField]
    private LineSprite lazerSprite;
    [SerializeField]
    private Projectile projectilePrefab;
    [SerializeField]
    private GameObject fireVFX;
    [SerializeField]
    private GameObject fireSFX;
    [SerializeField]
    private ParticleSystem fireImpactVFXPrefab;
    /// <summary>
    /// A single impact effect created in Awake, which Shoot moves and toggles instead of creating a
    /// new one each time.
    /// </summary>
    private ParticleSystem fireImpactVFX;

    [SerializeField]
    private float knockBackRecoveryTime = 0.4f;
    private float knockBackCounter;

    public Animator Animator { get; private set; }
    public Rigidbody2D RigidBody { get; private set; }
    public AudioSource AudioSource { get; private set; }
    public LineRenderer LineRenderer { get; private set; }

    public Vector3 MoveDirection { get; private set; }
    public Vector3 TargetDirection { get; private set; }

    /// <summary>
    /// The join and leave handlers keep this set and activeFamily in step. The set answers
    /// HasMember by member type, and the list holds the controllers that follow, shoot and are
    /// counted by abilities.
    /// </summary>
    private HashSet<FamilyMember> activeFamilyMembers = new HashSet<FamilyMember>();
    public List<FamilyController> activeFamily = new List<FamilyController>();

    public bool InKnockBack { get; private set; }

    [Header("Family Positions")]
    public float familyOffset = 1;

    /// <summary>
    /// Last direction code sent to the animator, so the same facing doesn't retrigger ChangeDir.
    /// </summary>
    int direction = 0;

    public event Action EventFamilyMemberJoin;
    public event Action EventFamilyMemberLeave;

    public RandomFloater ProjFloater { get => _projFloater; }
    /// <summary>
    /// Shots and the laser start from the floater when one is assigned, otherwise from the player
    /// itself.
    /// </summary>
    public Vector3 ProjSpawnPosition {
        get {
            if(ProjFloater != null) {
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
    public override void Awake() {
        base.Awake();
        RigidBody = GetComponent<Rigidbody2D>();
        // This is top-down movement, so there is no gravity and physics never spins the body.
        RigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
        RigidBody.gravityScale = 0;

        MoveDirection = transform.up;
        TargetDirection = transform.up;
        LineRenderer = GetComponent<LineRenderer>();
        LineRenderer.enabled = false;
        AudioSource = GetComponent<AudioSource>();

        if (fireImpactVFXPrefab != null) {
            fireImpactVFX = Instantiate(fireImpactVFXPrefab);
            fireImpactVFX.gameObject.SetActive(false);
        }

        Animator = GetComponent<Animator>();
        // Forced because direction already starts at 0 (up), which would otherwise skip sending
        // the first facing.
        CheckAndUpdateAnimDirection(TargetDirection, true);
    }



    public bool HasMember(FamilyMember requiredFamilyMember) {
        // The Kid always counts as present, so abilities that require it are never locked.
        if (requiredFamilyMember == FamilyMember.Kid) {
            return true;
        }
        return activeFamilyMembers.Contains(requiredFamilyMember);
    }

    public List<FamilyController> GetFamilyMembers() {
        return activeFamily;
    }
    public void Damage(float damageAmount) {
        health.Damage(damageAmount);
    }

    /// <summary>
    /// The force adds to the current velocity. Update leaves velocity alone until
    /// knockBackRecoveryTime has elapsed, so the push plays out.
    /// </summary>
    public void KnockBack(float strength, Vector3 direction) {
        Debug.Log("Being knocked back");
        InKnockBack = true;
        RigidBody.AddForce(direction * strength);
        knockBackCounter = knockBackRecoveryTime;
    }

    public void CheckAndUpdateAnimDirection(Vector3 targeting, bool force) {
        // Picks the dominant axis. Ties, including a zero vector, take the vertical branch, where
        // a zero y counts as down. Example: (0.8, -0.5) gives right, code 2.
        if(Mathf.Abs(targeting.x) > Mathf.Abs(targeting.y)) {
            if(targeting.x > 0) {
                SetAnimDirection(2, force);
            } else {
                SetAnimDirection(3, force);
            }
        } else {
            if(targeting.y > 0) {
                SetAnimDirection(0, force);
            } else {
                SetAnimDirection(1, force);
            }
        }
    }

    /// <summary>
    /// 0 = up
    /// 1 = down
    /// 2 = right
    /// 3 = left
    /// </summary>
    public void SetAnimDirection(int direction, bool force) {
        if(this.direction != direction || force) {
            this.direction = direction;
            Animator.SetInteger("Direction", direction);
            Animator.SetTrigger("ChangeDir");
        }
        
    }

    public void SetLazerActive(bool isActive) {
        isLazerActive = isActive;
    }

    public void Update() {
        // During knockback, the laser, its sound and family shooting are turned off every frame
        // and no input is read.
        if (InKnockBack) {
            knockBackCounter -= Time.deltaTime;
            if (knockBackCounter <= 0) {
                InKnockBack = false;
            }
            fireSFX.gameObject.SetActive(false);
            lazerSprite.gameObject.SetActive(false);
            foreach(var s in activeFamily) {
                s.CancelShooting();
            }
            return;
        }

        // Velocity is replaced from input each frame, so the player stops as soon as the stick is
        // released.
        RigidBody.velocity = XBInput.GetMove() * movementSpeed;

        if (RigidBody.velocity.sqrMagnitude > 0.2f) {
            MoveDirection = RigidBody.velocity.normalized;
        }

        // Aiming prefers the look stick. When that stick is released, the floater and animation
        // follow the movement direction, but only once the player moves fast enough.
        if (XBInput.GetLook().sqrMagnitude > 0.3f) {
            TargetDirection = XBInput.GetLook().normalized;
            CheckAndUpdateAnimDirection(TargetDirection, false);
            if (ProjFloater != null) {
                ProjFloater.Aim(TargetDirection);
            }
        } else if(RigidBody.velocity.sqrMagnitude > 0.3f){
            if (ProjFloater != null) {
                ProjFloater.Aim(RigidBody.velocity.normalized);
            }
            CheckAndUpdateAnimDirection(RigidBody.velocity, false);
        }

        LineRenderer.positionCount = 2;
        LineRenderer.SetPosition(0, transform.position);

        if (XBInput.GetLook().sqrMagnitude > 0.3f && isLazerActive) {
            fireSFX.gameObject.SetActive(true);
            lazerSprite.gameObject.SetActive(true);
            Singleton<PlayerCamera>.Active.Shake(0, lazerShake);

            foreach(var e in activeFamily) {
                e.StartShooting(TargetDirection, maxTargetDistance, targetLayerMask);
            }

            // The first collider in targetLayerMask within maxTargetDistance ends the beam and is
            // the damage target.
            var hit = Physics2D.Raycast(ProjSpawnPosition, TargetDirection, maxTargetDistance, targetLayerMask);
            if (hit.collider != null) {
                lazerSprite.start = ProjSpawnPosition;
                lazerSprite.target = hit.point;

                if (ProjFloater != null) {
                    ProjFloater.AimAt(hit.point);
                }
                foreach (var fam in activeFamily) {
                    fam.ShootTowards(hit.point);
                }

                // Damage is rate-limited separately from the visuals. With fireRate 0.25 and
                // fireDamage 3, a target held in the beam takes about 12 damage per second.
                if (fireCounter <= 0) {
                    fireCounter = fireRate;
                    var damageable = hit.collider.GetComponent<IDamagable>();
                    if (damageable != null) {
                        damageable.Damage(fireDamage);
                    }
                }
            } else {
                // On a miss, the beam is drawn at full length along TargetDirection.
                lazerSprite.start = ProjSpawnPosition;
                lazerSprite.target = ProjSpawnPosition + TargetDirection * maxTargetDistance;

                if (ProjFloater != null) {
                    ProjFloater.AimAt(ProjSpawnPosition + TargetDirection * maxTargetDistance);
                }
            }
        } else {
            lazerSprite.gameObject.SetActive(false);
            foreach (var fam in activeFamily) {
                fam.CancelShooting();
            }
            fireSFX.gameObject.SetActive(false);
        }

        // Counts down only while positive, so it settles at or just below zero and the next hit
        // ticks immediately.
        if(fireCounter > 0) {
            fireCounter -= Time.deltaTime;
        }
      
    }



    /// <summary>
    /// Shows a line from position to point for 0.1 seconds, with a muzzle effect destroyed after
    /// half a second and the impact effect shown at point.
    /// </summary>
    private IEnumerator Shoot(Vector3 position, Vector2 point) {
        LineRenderer.enabled = true;
        LineRenderer.SetPositions(new Vector3[] { position, point });
        if (fireVFX != null) {
            Destroy(Instantiate(fireVFX, transform.position, Quaternion.identity), 0.5f);
        }
        if (fireImpactVFX != null) {
            fireImpactVFX.transform.position = point;
            fireImpactVFX.gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(0.1f);
        LineRenderer.enabled = false;
        if (fireImpactVFX != null) {
            fireImpactVFX.gameObject.SetActive(false);
        }
    }


    public void OnFamilyMemberJoin(FamilyController member) {
        Debug.LogFormat("{0} joined the player", member);
        // A member type that is already present is ignored entirely: it is not added to the list,
        // raises no event and sends no audio change.
        if (!activeFamilyMembers.Contains(member.Member)) {
            activeFamilyMembers.Add(member.Member);
            activeFamily.Add(member);

            if (EventFamilyMemberJoin != null) {
                EventFamilyMemberJoin();
            }
            Singleton<AudioManager>.Active.TransitionTo(activeFamilyMembers.Count);
        }
    }

    public void OnFamilyMemberLeave(FamilyController member) {
        // Checked by controller instance, but removed from the set by its member type.
        if (activeFamily.Contains(member)) {
            activeFamilyMembers.Remove(member.Member);
            activeFamily.Remove(member);

            if (EventFamilyMemberLeave != null) {
                EventFamilyMemberLeave();
            }
            Singleton<AudioManager>.Active.TransitionTo(activeFamilyMembers.Count);
        }
    }

    /// <summary>
    /// Places each member familyOffset away along the player's local axes: father ahead, mother
    /// behind, and the siblings to the right and left. Any other value, including Kid, throws.
    /// </summary>
    public Vector3 GetFamilyMemberPosition(FamilyMember member) {
        switch (member) {
            case FamilyMember.Father:
                return transform.position + transform.up * familyOffset;
            case FamilyMember.Mother:
                return transform.position - transform.up * familyOffset;
            case FamilyMember.Sibling1:
                return transform.position + transform.right * familyOffset;
            case FamilyMember.Sibling2:
                return transform.position - transform.right * familyOffset;
            default:
                throw new System.Exception("Unhandled family member");
        }
    }
}

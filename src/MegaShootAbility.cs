/*
 * Gives the player a timed burst attack on the B button. While the burst is active, the normal
 * laser is switched off and volleys of projectiles fire along the look stick from the player and
 * from each family member at a fixed rate. Use is reached through the PlayerAbility base Update
 * and starts the burst and its cooldown. Update counts the burst down, fires the volleys, and
 * shakes the camera harder the more family members there are.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MegaShootAbility : PlayerAbility {
    public AudioSource source;

    [SerializeField]
    private float duration = 10;

    [SerializeField]
    private Projectile prefab;
    [SerializeField]
    private float fireRate;
    [SerializeField]
    private ParticleSystem fireParticle;
    [SerializeField]
    private AudioClip fireAudio;

    [SerializeField]
    private float shakeMag = 0.1f;
    [SerializeField]
    private float shakeMagPerFamily = 0.025f;

    /// <summary>
    /// Remaining burst time in seconds, set to duration by Use and counted down only while
    /// IsActive.
    /// </summary>
    private float counter;
    /// <summary>
    /// Time until the next volley. It keeps falling below zero between volleys, so the first volley
    /// after the stick is pushed fires at once.
    /// </summary>
    private float fireCounter;

    public override string ActivateBtn {
        get {
            return "XB_B_BTN";
        }
    }

    public bool IsActive { get; private set; }

    public override void Awake() {
        base.Awake();
    }

    public override void Update() {
        base.Update();
        if (IsActive) {
            counter -= Time.deltaTime;
            // Expiry restores the laser and clears the mega look on every floater, and nothing more
            // fires this frame.
            if (counter <= 0) {
                IsActive = false;
                Player.SetLazerActive(true);
                if(Player.ProjFloater != null) {
                    Player.ProjFloater.SetAsMega(false);
                }
                foreach(var e in Player.GetFamilyMembers()) {
                    if(e.ProjFloater != null) {
                        e.ProjFloater.SetAsMega(false);
                    }
                }
                Debug.Log("Mega Shoot Deactivated");
                return;
            }

            fireCounter -= Time.deltaTime;
            var dir = XBInput.GetLook();
            // The look stick must be past a squared magnitude of 0.3, about 0.55 of full tilt, and
            // the fire timer must have run out.
            if(dir.sqrMagnitude > 0.3f && fireCounter <= 0) {
                fireCounter = fireRate;
                var proj = Instantiate(prefab);
                proj.transform.position = Player.ProjSpawnPosition;
                proj.transform.eulerAngles = Player.ProjSpawnRotation;
                proj.Aim(dir);
                source.PlayOneShot(fireAudio);
                if (Player.ProjFloater != null) {
                    Player.ProjFloater.Aim(dir);
                    Player.ProjFloater.SetAsMega(true);
                }

                // Stops the new shot from hitting its own shooter, which would run
                // Projectile.OnCollisionEnter2D and explode it at spawn.
                Physics2D.IgnoreCollision(proj.GetComponent<Collider2D>(), Player.GetComponent<Collider2D>());

                foreach(var e in Player.GetFamilyMembers()) {
                    
                     // Each family member fires its own copy in the same direction from its own
                     // spawn point, so one volley holds 1 + family count projectiles.
                     proj = Instantiate(prefab);
                    proj.transform.position = e.ProjSpawnPosition;
                    proj.transform.eulerAngles = e.ProjSpawnRotation;
                    proj.Aim(dir);
                    if (e.ProjFloater != null) {
                        e.ProjFloater.Aim(dir);
                        e.ProjFloater.SetAsMega(true);
                    }
                    Physics2D.IgnoreCollision(proj.GetComponent<Collider2D>(), e.GetComponent<Collider2D>());
                }

                if (Singleton<PlayerCamera>.Active) {
                    // Shake strength grows linearly with family size. With the defaults and three
                    // members it is 0.1 + 3 * 0.025 = 0.175.
                    var mag = shakeMag + Player.GetFamilyMembers().Count * shakeMagPerFamily;
                    Singleton<PlayerCamera>.Active.Shake(0.25f, mag);
                }
                
            }
        }
    }

    public override void Use() {
        base.Use();
        if (!IsOnCooldown) {
            Debug.Log("Mega Shoot Activated");
            IsActive = true;
            counter = duration;
            // The laser stays off until the burst runs out in Update.
            Player.SetLazerActive(false);
            StartCooldown();
        }
    }

    public override void OnCooldownReset() {
        // A burst still running runs out in this frame's Update, which restores the laser.
        counter = 0;
        Debug.Log("Mega Shoot Cooldown Refreshed");
    }

}

/*
 * Base class for player abilities that are bound to a button, gated on a family member and limited
 * by a cooldown. Each frame, Update either counts an active cooldown down to ResetCooldown, or
 * starts the ability. It starts only when the subclass names a button that was just pressed and
 * the player has the required member; it then calls Use and starts the cooldown. Subclasses
 * override Use and the OnCooldownStart and OnCooldownReset hooks.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerController))]
public class PlayerAbility : MonoBehaviour {
    public PlayerController Player { get; private set; }
    public bool IsOnCooldown { get; private set; }
    [SerializeField]
    private FamilyMember requiredFamilyMember;
    public FamilyMember RequiredFamilyMember { get => requiredFamilyMember; }
    private float cooldownCounter;
    [SerializeField]
    private float cooldown = 1;

    public virtual string ActivateBtn { get { return string.Empty; } }
    /// <summary>
    /// Reads as locked until Awake has found the PlayerController.
    /// </summary>
    public bool IsLocked {
        get {
            if(Player != null) {
                return !Player.HasMember(RequiredFamilyMember);
            }
            return true;
        }
    }
    public virtual void Awake() {
        Player = GetComponent<PlayerController>();
    }

    public virtual void Use() {

    }

    public virtual void Update() {
        if (IsOnCooldown) {
            cooldownCounter -= Time.deltaTime;
            if (cooldownCounter <= 0) {
                ResetCooldown();
            }
        } else if (!string.IsNullOrEmpty(ActivateBtn) && Input.GetButtonDown(ActivateBtn)) {
            if (Player.HasMember(requiredFamilyMember)) {
                Use();
                StartCooldown();
            }
        }

    }

    public void StartCooldown() {
        IsOnCooldown = true;
        cooldownCounter = cooldown;
        OnCooldownStart();
    }

    public void ResetCooldown() {
        cooldownCounter = 0;
        IsOnCooldown = false;
        OnCooldownReset();
    }

    public virtual void OnCooldownStart() {
    }

    public virtual void OnCooldownReset() {
    }

}

/*
 * Regenerates the player's shields at regenRate per second while the required family member is
 * present. It binds no button, so input never calls Use.
 */
using UnityEngine;

public class ShieldRegenAbility : PlayerAbility {
    [SerializeField]
    private float regenRate;

    private PlayerHealth health;

    public override void Awake() {
        base.Awake();

        health = GetComponent<PlayerHealth>();
    }

    public override void Update() {
        base.Update();

        if (Player.HasMember(RequiredFamilyMember)) {
            health.RegenShields(regenRate * Time.deltaTime);
        }
    }
}

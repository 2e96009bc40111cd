/*
 * Hit-point store for any damageable object. Awake seeds both current and maximum health from
 * _health, Damage subtracts and raises EventDamaged on every hit while alive, and Reset revives at
 * full. With 100 health and hits of 30, the fourth hit leaves −20, which is clamped to 0 and fires
 * EventDeath.
 */
using UnityEngine;
using System;

public class Health : MonoBehaviour, IDamagable {

    public event Action EventDamaged;
    public event Action EventDeath;

    public bool IsAlive {
        get; private set;
    }

    public float CurHealth {
        get; private set;
    }

    public float MaxHealth {
        get; private set;
    }

    [SerializeField]
    private float _health = 100;

    private void Awake() {
        IsAlive = true;
        CurHealth = _health;
        MaxHealth = _health;
    }

    public void Reset() {
        IsAlive = true;
        CurHealth = MaxHealth;
    }

    public void Damage(float amount) {
        if (!IsAlive) {
            return;
        }

        CurHealth -= amount;

        if (EventDamaged != null) {
            EventDamaged();
        }

        // Health is clamped to zero and the death event fires once, on the first hit at or below
        // zero.
        if (CurHealth <= 0) {
            CurHealth = 0;
            IsAlive = false;

            if (EventDeath != null) {
                EventDeath();
            }
        }
    }
}

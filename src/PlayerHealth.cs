/*
 * Tracks the player's health and a list of shields, one added per family member joining. The
 * player's join and leave events add and remove shields, and events report each shield and health
 * change to listeners. Damage drains shields in list order, spilling leftover damage into later
 * shields and only then into health. RegenShields refills partly drained shields in the same
 * order. The P, O and L keys in Update call the join, leave and damage paths directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerHealth : MonoBehaviour, IDamagable {
    [SerializeField]
    private float maxHealth;

    [SerializeField]
    private float maxShield;

    /// <summary>
    /// Empty shields stay in the list until a member leaves. Both Damage and RegenShields skip
    /// them.
    /// </summary>
    public LinkedList<Shield> shields = new LinkedList<Shield>();


    public PlayerController Player { get; private set; }
    public bool IsAlive { get; private set; }
    public float CurHealth { get; private set; }
    public float MaxHealth { get; private set; }

    public event Action<Shield> EventShieldGained;
    public event Action<Shield> EventShieldDamaged;
    public event Action<Shield> EventShieldEmptied;
    public event Action<Shield> EventShieldRemoved;
    public event Action EventDamaged;
    public event Action EventDeath;

    private void Awake() {
        IsAlive = true;
        CurHealth = maxHealth;
        MaxHealth = maxHealth;
    }

    public void Update() {

        if (Input.GetKeyDown(KeyCode.P)) {
            Debug.Log("On Family Member Join");
            OnFamilyMemberJoin();
        }

        if (Input.GetKeyDown(KeyCode.O)) {
            Debug.Log("On Family Member Leave");
            OnFamilyMemberLeave();
        }

        if (Input.GetKeyDown(KeyCode.L)) {
            Damage(10);
        }
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable ties the shield handlers to the component
    /// being enabled.
    /// </summary>
    void OnEnable() {
        Player = GetComponent<PlayerController>();
        if (Player != null) {
            Player.EventFamilyMemberJoin += OnFamilyMemberJoin;
            Player.EventFamilyMemberLeave += OnFamilyMemberLeave;
        }
    }

    void OnDisable() {
        if (Player != null) {
            Player.EventFamilyMemberJoin -= OnFamilyMemberJoin;
            Player.EventFamilyMemberLeave -= OnFamilyMemberLeave;
        }
    }

    private void OnFamilyMemberJoin() {
        shields.AddLast(new Shield(maxShield));
        if (EventShieldGained != null) {
            EventShieldGained(shields.Last.Value);
        }
    }

    /// <summary>
    /// A leaving member takes the first empty shield if there is one, otherwise the last shield. A
    /// non-empty shield is lost only when no shield is empty.
    /// </summary>
    private void OnFamilyMemberLeave() {
        for (var curr = shields.First; curr != null; curr = curr.Next) {
            if (curr.Value.IsEmpty) {
                shields.Remove(curr);
                if (EventShieldRemoved != null) {
                    EventShieldRemoved(curr.Value);
                }
                return;
            }
        }

        if (shields.Count > 0) {
            var last = shields.Last;
            shields.Remove(last);

            if (EventShieldRemoved != null) {
                EventShieldRemoved(last.Value);
            }
        }
    }

    /// <summary>
    /// Example: two shields of 10, the first at 4, hit for 12. The first takes 4 and empties, the
    /// second takes 8 and keeps 2, and health is untouched. A second hit for 5 skips the first
    /// shield, takes 2 from the second, and 3 reaches health.
    /// </summary>
    public void Damage(float amount) {
        if (!IsAlive) {
            return;
        }

        var curr = shields.First;

        while (curr != null) {
            if (curr.Value.IsEmpty) {
                curr = curr.Next;
            } else {
                curr.Value.Damage(ref amount);

                if (EventShieldDamaged != null) {
                    EventShieldDamaged(curr.Value);
                }

                if (curr.Value.IsEmpty) {
                    if (EventShieldEmptied != null) {
                        EventShieldEmptied(curr.Value);
                    }
                }

                // Shield.Damage subtracts exactly what it absorbed, so full absorption leaves
                // amount at exactly zero.
                if (amount == 0) {
                    return;
                }

                curr = curr.Next;
            }
        }

        CurHealth -= amount;

        if (EventDamaged != null) {
            EventDamaged();
        }

        // Health is clamped at zero and IsAlive goes false, so later calls return at the top and
        // EventDeath fires only once.
        if (CurHealth <= 0) {
            CurHealth = 0;
            IsAlive = false;
            if (EventDeath != null) {
                EventDeath();
            }
        }
    }

    /// <summary>
    /// Spreads amount front to back over partly drained shields until it is used up. A shield that
    /// was fully emptied is never refilled here.
    /// </summary>
    public void RegenShields(float amount) {
        for (var curr = shields.First; curr != null; curr = curr.Next) {
            if (curr.Value.IsEmpty || curr.Value.Cur == curr.Value.Max) {
                continue;
            }
            curr.Value.Heal(ref amount);

            if (amount <= 0) {
                return;
            }
        }
    }

    public class Shield {
        public float Max { get; private set; }
        public float Cur { get; private set; }
        /// <summary>
        /// Exact equality holds because Damage subtracts min(amount, Cur), which leaves Cur at
        /// exactly 0.
        /// </summary>
        public bool IsEmpty { get { return Cur == 0; } }

        public Shield(float max) {
            Cur = max;
            Max = Cur;
        }

        /// <summary>
        /// amount comes back as what the shield could not absorb. Example: Cur 4 and amount 10
        /// leave Cur 0 and amount 6.
        /// </summary>
        public void Damage(ref float amount) {
            var damageAmount = Mathf.Min(amount, Cur);
            Cur -= damageAmount;
            amount -= damageAmount;
        }

        /// <summary>
        /// Example: Max 10, Cur 7 and amount 5 leave Cur 10 and amount 2.
        /// </summary>
        public void Heal(ref float amount) {
            var healAmount = Mathf.Min(Max - Cur, amount);
            Cur += healAmount;
            amount -= healAmount;
        }

        /// <summary>
        /// Between 0 and 1, because Cur stays between 0 and Max.
        /// </summary>
        public float GetPercent() {
            return Cur / Max;
        }
    }
}

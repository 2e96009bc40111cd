/*
 * Shows one ability's state each frame. The cooldown image takes cooldownColor or activeColor, and
 * the unavailable overlay shows while the ability is locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAbilitySlot : MonoBehaviour {
    public PlayerAbility ability;
    public Color activeColor;
    public Color cooldownColor;
    public GameObject unavaliable;
    public Image cooldownImage;
    public void Start() {
        cooldownImage.color = cooldownColor;
        unavaliable.SetActive(true);
    }

    public void Update() {
        if (ability.IsOnCooldown) {
            cooldownImage.color = cooldownColor;
        } else {
            cooldownImage.color = activeColor;
        }
        unavaliable.SetActive(ability.IsLocked);
    }
}

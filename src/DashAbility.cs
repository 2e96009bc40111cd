/*
 * On use, knocks the player along its current move direction with the configured force and plays
 * the dash sound.
 */
using UnityEngine;

public class DashAbility : PlayerAbility
{
    [SerializeField]
    private AudioSource audio;
    [SerializeField]
    private float force = 100;

    public override string ActivateBtn {
        get {
            return "XB_A_BTN";
        }
    }

    public override void Use()
    {
        Player.KnockBack(force, Player.MoveDirection);
        audio.Play();
    }
}

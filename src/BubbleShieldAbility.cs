/*
 * Player ability that owns a single shield instance, created hidden in Awake and reused on every
 * activation. Use detaches the shield from any parent and drops it at the player's position. It
 * does so only once bubbuleShieldCounter, counted down in Update, has reached zero.
 */
using UnityEngine;

public class BubbleShieldAbility : PlayerAbility
{
    [SerializeField]
    private BubbleShield bubbleShieldPrefab;
    [SerializeField]
    private float bubbuleShieldDuration;
    private BubbleShield bubbleShield;

    private float bubbuleShieldCounter;

	public override string ActivateBtn {
        get {
            return "XB_X_BTN";
        }
	}
    
    public override void Awake()
    {
        base.Awake();
        bubbleShield = GameObject.Instantiate(bubbleShieldPrefab);
        bubbleShield.gameObject.SetActive(false);
    }

    public override void Update()
    {
        base.Update();

        if (bubbuleShieldCounter > 0) {

            bubbuleShieldCounter -= Time.deltaTime;
        }
    }

    public override void Use()
    {
        base.Use();

        if (bubbuleShieldCounter <= 0) {
            bubbleShield.gameObject.SetActive(true);
            bubbleShield.transform.SetParent(null);
            bubbleShield.transform.position = transform.position;
            // The counter doubles as a cooldown on moving the shield again.
            bubbuleShieldCounter = bubbuleShieldDuration;
        }
    }
}

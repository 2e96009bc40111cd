/*
 * Animates a shield's scale through grow, stable and shrink phases, writing it to a shared
 * material property. Death reported by Health, or the lifetime running out, starts the shrink; at
 * zero the object deactivates and returns to Grow, so enabling it again regrows it.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
public class BubbleShield : MonoBehaviour {
	public enum State{
		Grow,
		Stable,
		Shrink
	}
	public State ActiveState;
	Health health;
	[SerializeField] Material shieldMaterial;
	[SerializeField] float lifetime = 10f;
	float scaleRate = 1f;
	float scale;
	float counter;
	
	void Awake () {
		health = GetComponent<Health>();
	}
	public void OnEnable(){
		shieldMaterial.SetFloat("_shieldScale", scale);
		health.Reset();
		// Removing the handler first stops repeated enables from subscribing it twice.
		health.EventDeath -= OnDeath;
		health.EventDeath += OnDeath;
	}
	void OnDeath(){
		ActiveState = State.Shrink;
	}
	// Update is called once per frame
	public void Update () {
		switch (ActiveState){
			case State.Grow:
				if (scale < 1){
					scale += Time.deltaTime * scaleRate;
					if (scale >= 1){
						scale = 1;
						ActiveState = State.Stable;
					}
					// The countdown is refilled each growing frame, so lifetime only elapses once
					// Stable.
					counter = lifetime;
					shieldMaterial.SetFloat("_shieldScale", scale);
				}
				break;
			case State.Shrink:
				if (scale > 0){
					scale -= Time.deltaTime * scaleRate;
					if (scale <= 0){
						scale = 0;
						gameObject.SetActive(false);
						ActiveState = State.Grow;
					}
					shieldMaterial.SetFloat("_shieldScale", scale);
				}
				break;
			default:
				counter -= Time.deltaTime;
				if (counter <= 0){
					OnDeath();
				}
				break;
		}
	}
}

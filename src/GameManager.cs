/*
 * Runs a play session as a singleton. On scene entry it hooks the player's health and family-join
 * events and clones each family prefab onto the spawn point whose defaultMember matches. Update
 * returns to the title screen after resetAfterOfNoInput seconds without stick input. Victory comes
 * when the player's active family matches familyPrefabs in size, and game over on player death.
 * Both show an overlay, play a clip, blend a snapshot and load credits after a delay. An emptied
 * shield makes a random family member be taken.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// assignedTo records the member occupying the point; null marks it free for
    /// RespawnFamilyMember.
    /// </summary>
    [System.Serializable]
    public class SpawnPointInfo
    {
        public FamilyMember defaultMember;
        public Transform transform;
        public FamilyController assignedTo;
    }

    public PlayerController player;
    public FamilyController[] familyPrefabs;
    public SpawnPointInfo[] spawnPoints;
    public float resetAfterOfNoInput = 30f;
    public float victoryGameOverTransitionTime = 5f;

    private float resetConter;
    public GameObject victory;
    public GameObject gameOver;
    public AudioSource audioSource;
    public AudioClip victoryAudio;
    public AudioClip gameOverAudio;
    public AudioMixerSnapshot audioSnapShot;

    public override void Awake()
    {
        base.Awake();

        resetConter = resetAfterOfNoInput;
        victory.gameObject.SetActive(false);
        gameOver.gameObject.SetActive(false);

        // OnSceneEnter runs from the relay's event when a relay exists, and is also called
        // directly when no transition is in progress.
        if (Singleton<EventRelay>.Active != null) {
            Debug.Log("Setting up listener");
            EventRelay.EventSceneEnter += this.OnSceneEnter;
        }

        if (!AppManager.IsTransitioning) {
            this.OnSceneEnter();
        }
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        if (Singleton<EventRelay>.Exists) {
            Debug.Log("Remoing lisingetr");
            EventRelay.EventSceneEnter -= this.OnSceneEnter;
        }
    }

    private void OnSceneEnter()
    {
        if (player != null) {
            var pHealth = player.GetComponent<PlayerHealth>();
            pHealth.EventShieldEmptied += OnPlayerShieldEmptied;
            pHealth.EventDeath += OnPlayerDeath;
            player.EventFamilyMemberJoin += OnPlayerFamilyMemberJoin;
        }

        foreach (FamilyController member in familyPrefabs) {
            var clone = GameObject.Instantiate<FamilyController>(member);
            var assigned = false;

            // The loop does not stop at the first match, so a member matching several points ends
            // up at the last one and is recorded on each.
            foreach (SpawnPointInfo spawnPoint in spawnPoints) {
                if (spawnPoint.defaultMember == clone.Member) {
                    clone.Spawn(spawnPoint.transform.position);
                    spawnPoint.assignedTo = clone;
                    assigned = true;
                }
            }

            if (!assigned) {
                Debug.Log("No spawn point assigned to " + clone.Member);
            }
        }
    }

    private void Update()
    {
        // A squared magnitude of 0.3 is a deflection of about 0.55 on either stick; any such input
        // restarts the countdown.
        if (XBInput.GetMove().sqrMagnitude > 0.3f || XBInput.GetLook().sqrMagnitude > 0.3f) {
            resetConter = resetAfterOfNoInput;
        }

        resetConter -= Time.deltaTime;
        if (resetConter <= 0) {
            AppManager.TransitionTo("Title Screen", false);
        }
    }

    void OnPlayerDeath()
    {
        TriggerGameOverCondition();
    }

    void OnPlayerFamilyMemberJoin()
    {
        // The whole family found wins the game.
        if (player.activeFamily.Count == familyPrefabs.Length) {
            TriggerVictoryCondition();
        }
    }

    public void TriggerVictoryCondition()
    {
        // Trigger the victory stuff
        victory.gameObject.SetActive(true);
        StartCoroutine(DelayTransition(AppSceneInfo.CreditSceneName));
        audioSource.PlayOneShot(victoryAudio);
        audioSnapShot.TransitionTo(1f);
    }

    public void TriggerGameOverCondition()
    {
        // Trigger the game over stuff
        gameOver.gameObject.SetActive(true);
        StartCoroutine(DelayTransition(AppSceneInfo.CreditSceneName));
        audioSource.PlayOneShot(gameOverAudio);
        audioSnapShot.TransitionTo(1f);
    }

    private IEnumerator DelayTransition(string creditSceneName)
    {
        yield return new WaitForSeconds(victoryGameOverTransitionTime);
        AppManager.TransitionTo(creditSceneName, false);
    }

    private void OnPlayerShieldEmptied(PlayerHealth.Shield shield)
    {
        // With no members, Random.Range(0, 0) returns 0 and indexing the empty list would throw.
        if (Singleton<PlayerController>.Active.activeFamily.Count == 0) {
            return;
        }

        var index = UnityEngine.Random.Range(0, Singleton<PlayerController>.Active.activeFamily.Count);
        Singleton<PlayerController>.Active.activeFamily[index].Take();
    }

    public void RespawnFamilyMember(FamilyController familyController)
    {
        // The member's own point is freed first so it may be chosen again; at least one free point
        // must then exist for the random pick.
        foreach (var spawnPoint in spawnPoints) {
            if (spawnPoint.assignedTo == familyController) {
                spawnPoint.assignedTo = null;
            }
        }

        var availablePoints = spawnPoints.Where(s => s.assignedTo == null).ToArray();
        var spawn = availablePoints[Random.Range(0, availablePoints.Length)];
        spawn.assignedTo = familyController;
        familyController.Spawn(spawn.transform.position);
    }
}

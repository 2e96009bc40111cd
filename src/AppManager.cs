using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Lives on the persistent app object and moves between scenes behind the fader.
/// </summary>
public class AppManager : Singleton<AppManager> {
    [SerializeField]
    private Image fader;
    [SerializeField]
    private float fadeTime = 0.5f;

    public static bool IsTransitioning { get; private set; }

    public override void Awake() {
        base.Awake();
        IsTransitioning = false;
        DontDestroyOnLoad(gameObject);
    }

    public static void TransitionTo(string sceneName) {
        TransitionTo(sceneName, true);
    }

    /// <summary>
    /// Ignored while another transition runs.
    /// </summary>
    public static void TransitionTo(string sceneName, bool fade) {
        if (IsTransitioning) {
            return;
        }
        IsTransitioning = true;
        Active.StartCoroutine(Active.Transition(sceneName, fade));
    }

    private IEnumerator Transition(string sceneName, bool fade) {
        if (fade) {
            yield return Fade(0, 1);
        }
        SceneManager.LoadScene(sceneName);
        // The scene loads at the end of this frame.
        yield return null;
        if (fade) {
            yield return Fade(1, 0);
        }
        IsTransitioning = false;
        EventRelay.RaiseSceneEnter();
    }

    private IEnumerator Fade(float from, float to) {
        for (float t = 0; t < fadeTime; t += Time.deltaTime) {
            fader.color = new Color(0, 0, 0, Mathf.Lerp(from, to, t / fadeTime));
            yield return null;
        }
        fader.color = new Color(0, 0, 0, to);
    }
}

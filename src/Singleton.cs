using UnityEngine;

/// <summary>
/// The last awoken instance of T is the active one; a destroyed one counts as none.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T> {
    public static T Active { get; private set; }
    public static bool Exists { get { return Active != null; } }

    public virtual void Awake() {
        Active = (T)this;
    }
}

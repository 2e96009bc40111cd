using UnityEngine;

/// <summary>
/// Keeps the animator's direction in line with where its object moves or aims.
/// </summary>
[RequireComponent(typeof(Animator))]
public class DirectionalAnim : MonoBehaviour {
    // Indexed by the direction code: 0 up, 1 down, 2 right, 3 left.
    private static readonly Vector3[] forwards = { Vector3.up, -Vector3.up, Vector3.right, -Vector3.right };

    private Animator animator;
    private int direction;
    private bool isDirty;

    public Vector3 Forward { get { return forwards[direction]; } }
    public Vector3 Right { get { return new Vector3(Forward.y, -Forward.x, 0); } }

    private void Awake() {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// The next UpdateDirection fires the trigger even when the direction stays the same.
    /// </summary>
    public void SetDirty() {
        isDirty = true;
    }

    /// <summary>
    /// Picks the dominant axis; ties go to the vertical one.
    /// </summary>
    public void UpdateDirection(Vector3 moving, bool force) {
        int newDirection;
        if (Mathf.Abs(moving.x) > Mathf.Abs(moving.y)) {
            newDirection = moving.x > 0 ? 2 : 3;
        } else {
            newDirection = moving.y > 0 ? 0 : 1;
        }

        if (direction != newDirection || force || isDirty) {
            direction = newDirection;
            isDirty = false;
            animator.SetInteger("Direction", direction);
            animator.SetTrigger("ChangeDir");
        }
    }
}

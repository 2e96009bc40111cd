using UnityEngine;

/// <summary>
/// A beam sprite drawn along +y from its pivot, stretched from start to target every frame.
/// </summary>
public class LineSprite : MonoBehaviour {
    public Vector3 start;
    public Vector3 target;

    public void LateUpdate() {
        var line = target - start;
        transform.position = start;
        transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(line.y, line.x) * Mathf.Rad2Deg - 90);
        transform.localScale = new Vector3(transform.localScale.x, line.magnitude, 1);
    }
}

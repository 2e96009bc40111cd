using UnityEngine;

/// <summary>
/// The gamepad sticks, read from the input axes.
/// </summary>
public static class XBInput {
    public static Vector2 GetMove() {
        return new Vector2(Input.GetAxis("XB_LS_X"), Input.GetAxis("XB_LS_Y"));
    }

    public static Vector2 GetLook() {
        return new Vector2(Input.GetAxis("XB_RS_X"), Input.GetAxis("XB_RS_Y"));
    }
}

/*
 * Treats exactly one touch, or a held left mouse button, as a press. It returns that point's
 * screen position, or zero when nothing is pressed.
 */
using UnityEngine;

public class SimpleInput
{
    public static bool IsTouching() {
        return Input.touchCount == 1 || Input.GetMouseButton(0);
    }

    public static Vector3 GetTouchPosition() {
        if (Input.touchCount == 1) {
            return Input.GetTouch(0).position;
        } else if (Input.GetMouseButton(0)) {
            return Input.mousePosition;
        }
        return Vector3.zero;
    }
}

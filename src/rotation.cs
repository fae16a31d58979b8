/*
 * While enabled, adds the three rotation values to the local Euler angles every 0.0167 seconds.
 * clickOn restarts this and clickOff stops it.
 */
using UnityEngine;

public class rotation : MonoBehaviour {
    public float xRotation;
    public float yRotation;
    public float zRotation;

    void OnEnable() {
        InvokeRepeating("rotate", 0, 0.0167f);
    }

    void OnDisable() {
        CancelInvoke();
    }

    public void clickOn() {
        // Cancelling first keeps repeated clickOn calls from stacking several repeating invokes.
        CancelInvoke();
        InvokeRepeating("rotate", 0, 0.0167f);
    }

    public void clickOff() {
        CancelInvoke();
    }

    void rotate() {
        transform.localEulerAngles += new Vector3(xRotation, yRotation, zRotation);
    }
}

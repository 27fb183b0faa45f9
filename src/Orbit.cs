using UnityEngine;

public class Orbit : MonoBehaviour {

    public float degreesPerSecond = 10.0f;

    // Update is called once per frame
    void Update () {
        // Circles the world origin about the vertical axis, independent of frame rate.
        transform.RotateAround(Vector3.zero, Vector3.up, degreesPerSecond * Time.deltaTime);
    }
}

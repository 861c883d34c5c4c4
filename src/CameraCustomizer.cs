/*
 * An empty behaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class CameraCustomizer : MonoBehaviour {
    private void Start() {
    }

	private void Update () {
    }
}

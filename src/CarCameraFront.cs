using UnityEngine;

/// <summary>
/// Camera on the car's bonnet, looking ahead.
/// </summary>
public class CarCameraFront : MonoBehaviour {

	public Transform car;
	public float height = 1f;

	public void SetEnable( bool on ) {
		camera.enabled = on;
	}

	void Update() {
		if( car ) {
			transform.position = car.position + new Vector3( 0f, height, 0f );
		}
	}
}

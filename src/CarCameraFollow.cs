using UnityEngine;

/// <summary>
/// Camera behind the car; in rotate mode, after the race, it circles the car.
/// </summary>
public class CarCameraFollow : MonoBehaviour {

	public Transform car;
	public float distance = 6f;
	public float height = 2f;
	public float rotateSpeed = 0.5f;

	private bool rotateMode;
	private float angle;

	public void SetEnable( bool on ) {
		camera.enabled = on;
	}

	public void StartRotateMode() {
		rotateMode = true;
	}

	void Update() {
		if( car ) {
			if( rotateMode ) {
				angle += rotateSpeed * Time.deltaTime;
			}
			transform.position = car.position + new Vector3( Mathf.Sin( angle ) * distance, height, -Mathf.Cos( angle ) * distance );
		}
	}
}

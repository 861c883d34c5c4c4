using UnityEngine;

public class Skydome : MonoBehaviour
{
	public Camera cam;
	public float yOffset;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(cam)
		{
			// Follows the camera every frame so the dome stays centered on it, shifted vertically
			// by yOffset.
			Vector3 camPos = cam.transform.position;
			camPos.y += yOffset;
			transform.position = camPos;
		}
	}
}

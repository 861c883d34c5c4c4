using UnityEngine;

/// <summary>
/// The shadow quad under the player's car.
/// </summary>
public class CarShadow : MonoBehaviour {
	public Transform car;
}

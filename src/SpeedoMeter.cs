using UnityEngine;

/// <summary>
/// The HUD's speedometer, showing the player's car.
/// </summary>
public class SpeedoMeter : MonoBehaviour {
	public GameCar car;
	public int gear;
}

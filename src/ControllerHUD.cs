using UnityEngine;

/// <summary>
/// The race HUD that holds the speedometer, the input camera and the controller panel.
/// </summary>
public class ControllerHUD : MonoBehaviour {
	public ControllerPanel controller;
}

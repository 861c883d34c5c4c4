using UnityEngine;

/// <summary>
/// The player's car, on the car prefab: its parts, class and controller. Tells the race it is ready
/// once it starts.
/// </summary>
public class GameCar : MonoBehaviour {

	public int gear;
	public GameObject decalPref;
	public GameObject carBody,
					carWheelFL,
					carWheelFR,
					carWheelRL,
					carWheelRR;
	public int CarID;
	public int CarClass;
	public bool runOnMobile;

	private ControllerPanel controller;
	private int currRanking;

	public void SetController( ControllerPanel panel ) {
		controller = panel;
	}

	public void SetCurrRanking( int rank ) {
		currRanking = rank;
	}

	void Start() {
		EventsManager.Instance.Dispatch( this, "OnCarReady" );
	}
}

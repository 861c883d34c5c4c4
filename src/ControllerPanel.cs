using UnityEngine;

/// <summary>
/// The pad buttons of one controller style; they take input once the race is prepared.
/// </summary>
public class ControllerPanel : MonoBehaviour {

	public Camera inputCam;

	void Start() {
		HudEventsManager.Instance.AddListener( this, RacingState.PrepareStarted );

		// A panel swapped in mid-race turns on at once.
		if( TheGame.Instance.RaceIsStarted() ) {
			OnRacingPrepared( this );
		}
	}

	void OnRacingPrepared( Component sender ) {
		foreach( ButtonBasic pad in GetComponentsInChildren<ButtonBasic>() ) {
			pad.allowInputs = true;
			pad.inputCamera = inputCam;
		}
	}

	public void RemoveListeners() {
		HudEventsManager.Instance.RemoveListener( this, RacingState.PrepareStarted );
	}
}

using UnityEngine;

/// <summary>
/// Result screen after a finished race: shows the player's rank until its close button is tapped.
/// </summary>
public class RaceResultScreen : MonoBehaviour {

	public TextMesh textRank;
	public ButtonBasic buttonClose;

	public void Setup() {
		textRank.text = "RANK " + TheGame.Instance.GetRank();

		buttonClose.allowInputs = true;
		HudEventsManager.Instance.AddListener( this, "RaceResultButtonClose_Tap" );
	}

	void RaceResultButtonClose_Tap( Component sender ) {
		gameObject.SetActive( false );
		HudEventsManager.Instance.Dispatch( this, "OnRaceResultScreenClosed" );
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tutorial overlay: shows one step's page, in TutorialEnums.TTEx order, until its close button is
/// tapped.
/// </summary>
public class TutorialExOverlay : MonoBehaviour {

	public List<GameObject> pages;
	public ButtonBasic buttonClose;

	public void Show( TutorialEnums.TTEx step ) {
		for( int i = 0; i < pages.Count; i++ ) {
			pages[i].SetActive( i == (int)step );
		}
		gameObject.SetActive( true );

		buttonClose.allowInputs = true;
		HudEventsManager.Instance.AddListener( this, "TutorExButtonClose_Tap" );
	}

	void TutorExButtonClose_Tap( Component sender ) {
		gameObject.SetActive( false );
		HudEventsManager.Instance.Dispatch( this, "OnTutorExEnded" );
	}
}

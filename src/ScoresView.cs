/*
 * Drives the scores menu. Start resets the scroll indicator to the top, enables the champ, single
 * and back buttons while drift stays disabled, and registers tap handlers by name. The champ and
 * single taps switch which title is highlighted. Back disables all buttons and, after a 0.33 s
 * delay counted in Update, goes to GameSelection and destroys the menu.
 */
using UnityEngine;

public class ScoresView : MonoBehaviour {

	public ButtonBasic buttonChamp;
	public ButtonBasic buttonSingle;
	public ButtonBasic buttonDrift;
	public ButtonBasic buttonBack;
	
	public GameObject scrollIndicator;
	
	public GameObject titleChampON;
	public GameObject titleChampOFF;
	public GameObject titleSingleON;
	public GameObject titleSingleOFF;
	public GameObject titleDriftON;
	public GameObject titleDriftOFF;
	
	public float scrollBarTop;
	public float scrollBarBottom;
	
	private float scrollOffY;
	private bool stateEnd;
	private float smallDelay;
	
	private void _disableInputs()
	{
		buttonChamp.allowInputs = false;
		buttonSingle.allowInputs = false;
		buttonDrift.allowInputs = false;
		buttonBack.allowInputs = false;
	}
	
	private void ScoresButtonBack_Tap(Component sender)
	{
		// delay
		stateEnd = true;
		// The delay is counted down in Update; disabling the buttons stops further taps while it
		// runs.
		smallDelay = 0.33f;
		
		_disableInputs();
	}
	
	private void ScoresButtonChamp_Tap(Component sender)
	{
		titleChampON.SetActive(true);
		titleChampOFF.SetActive(false);
		
		titleSingleON.SetActive(false);
		titleSingleOFF.SetActive(true);
	}
	
		private void ScoresButtonSingle_Tap(Component sender)
	{
		titleChampON.SetActive(false);
		titleChampOFF.SetActive(true);
		
		titleSingleON.SetActive(true);
		titleSingleOFF.SetActive(false);
	}
	
		/// <summary>
		/// Shows both the champ and single titles in their off state.
		/// </summary>
		private void ScoresButtonDrift_Tap(Component sender)
	{
		titleChampON.SetActive(false);
		titleChampOFF.SetActive(true);
		
		titleSingleON.SetActive(false);
		titleSingleOFF.SetActive(true);
	}

	void Start () {
		buttonDrift.SetEnable(false);
		
		scrollOffY = 0.0f;
		Vector3 scrlPos = scrollIndicator.transform.position;
		// With scrollOffY at 0, the indicator sits exactly at scrollBarTop.
		scrlPos.y = scrollBarTop + scrollOffY;
		scrollIndicator.transform.position = scrlPos;
		
		HudEventsManager.Instance.AddListener(this,"ScoresButtonBack_Tap");
		HudEventsManager.Instance.AddListener(this,"ScoresButtonChamp_Tap");
		HudEventsManager.Instance.AddListener(this,"ScoresButtonSingle_Tap");
		
		buttonChamp.allowInputs = true;
		buttonSingle.allowInputs = true;
		buttonBack.allowInputs = true;
	}
	
	void Update () {
		if( stateEnd == true ) {
			smallDelay -= Time.deltaTime;
			if( smallDelay < 0.0f ) {
				StateManager.Instance.Goto("GameSelection","loading",false);
				
				Object.DestroyObject(gameObject);
				return;
			}
		}
	}
}

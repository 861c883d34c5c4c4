/*
 * Drives the title screen. Awake asks GoogleAdMobScript for a banner. Start clears the chosen
 * race, car, track and mode, spawns a title car prefab from Resources, starts the loading fade-out
 * and shows the ad. Buttons stay disabled until the fade ends; then OnLoadingOutEnded enables them
 * and registers the tap handlers by name with HudEventsManager. A tap stores its target in
 * stateToGo and sets stateEnd and a delay, and Update counts the delay down before switching
 * state.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Title : MonoBehaviour {

	private const int GoGameSelect 				= 1;
	private const int GoOptions					= 2;
	
	private const string ITEM_ENCODE				= "akuhgirubnafglhk";
	
	
	public GameObject 		startButton;
	public Animator			tapToStartAnim;
	
	public ButtonBasic 		buttonOptions,
							buttonStart,
							buttonTerms;
	public TextMesh			txtDalrovik,
							txtTerms,
							txtVersion;
	
	private GameObject 		titleCar;
	
	private Vector3 		inputPos;

	/// <summary>
	/// 0 means no target. A tap sets GoGameSelect or GoOptions, and Update reads it once smallDelay
	/// runs out.
	/// </summary>
	private int 			stateToGo;
	private bool			stateEnd;
	private float 			smallDelay;
	private bool			restartTutor;

	void Awake () {
		GoogleAdMobScript.Request( GoogleAdMobScript.AD_BANNER );
	}

	// Use this for initialization
	void Start () {
		EventsManager.Instance.RemoveRedundancies();
		HudEventsManager.Instance.RemoveRedundancies();
		
		stateToGo 		= 0;
		stateEnd 		= false;

		TheGame.Instance.SetRaceStatus( TheGame.RACE_STATUS.NONE );
		TheGame.Instance.SetCar( -1 );
		TheGame.Instance.SetTrack( -1 );
		TheGame.Instance.SetMode( (int)TheGame._Mode.None );
		
		string titleCarName = "Prefabs/Cars/";
		if( TheGame.Instance.IsTutorActive() ) {
			titleCarName += "TitleMinicR01";
		} else {
			// get random car for title msg
			int rand = Helpers.RandomInt(0, 5);
			// Keeps the pick within 0 to 4. Values 1 to 4 select the four named cars, and any
			// other value, such as 0, falls to the Minic prefab.
			if( rand > 4 ) rand = 4;

			if( rand == 1 ) {
				titleCarName += "TitleMartiniR01";
			} else if( rand == 2 ) {
				titleCarName += "TitleInfinionR01";
			} else if( rand == 3 ) {
				titleCarName += "TitleFocusR01";
			} else if( rand == 4 ) {
				titleCarName += "TitleStratoR01";
			} else {
				titleCarName += "TitleMinicR01";
			}
		}
		
		GameObject go	= (GameObject)Resources.Load( titleCarName );
		titleCar 		= (GameObject)Instantiate( go );
		
		LoadingFader.Instance.StartFadeOut();
		HudEventsManager.Instance.AddListener( this, "OnLoadingOutEnded" );

		AudioManager.Instance.PlayTitle("Menu");

		// Inputs open only in OnLoadingOutEnded, so taps during the fade are ignored.
		_disableInputs();

		GoogleAdMobScript.Show();
	}
	
	void _enableInputs() {
		buttonOptions.allowInputs = true;
		buttonStart.allowInputs = true;
		buttonTerms.allowInputs = true;
	}
	void _disableInputs() {
		buttonOptions.allowInputs = false;
		buttonStart.allowInputs = false;
		buttonTerms.allowInputs = false;
	}
	
	
	void TitleButtonConfig_Tap( Component sender ) {
		TheGame.Instance.PlayTouched(0f, 0f);
		
		stateToGo 		= GoOptions;
		stateEnd 		= true;
		smallDelay 		= 0.33f;
		
		_disableInputs();
	}
	void TitleButtonShop_Tap( Component sender ) {
	}
	
	void TitleButtonTap2Start_Tap( Component sender ) {
		TheGame.Instance.PlayTouched(0f, 0f);
		
		// no matter what tutor. id is,
		// open selection MENU.
		
		if( tapToStartAnim ) {
			tapToStartAnim.Play( "titleTap2Start_trigger" );
		}
		
		stateToGo 		= GoGameSelect;
		stateEnd 		= true;
		// Seconds Update waits before switching: 1.0 here against 0.33 for options.
		smallDelay 		= 1.0f;
		
		_disableInputs();
	}

	void ButtonTerms_Tap( Component sender ) {
		Application.OpenURL("http://mobilegames.example/terms_of_service.html");
	}
	
	
	// Update is called once per frame
	void Update () {
		if( stateEnd ) {
			smallDelay -= Time.deltaTime;
			if( smallDelay < 0 ) {
				if( stateToGo == GoGameSelect ) {
					// Moves an active tutorial past its first step (an ID below 1) before the
					// selection menu opens.
					if( TheGame.Instance.IsTutorActive() && TheGame.Instance.GetTutorID() < 1 ) TheGame.Instance.GoNextTutor();
					
					// for tutorial cartoon
					if( restartTutor ) {
						TheGame.Instance.SetTutorID( 1 );
						TheGame.Instance.ResetTutorExID();
						
						TheGame.Instance.SaveConfig();
					}
					
					StateManager.Instance.Goto("GameSelection", "loading", false);
					// Removes this component so the transition is issued once and Update stops.
					UnityEngine.Object.Destroy( this );
				} else if( stateToGo == GoOptions ) {
					StateManager.Instance.Goto("OptionsMenu", "loading", false);
					UnityEngine.Object.Destroy( this );
				} else {
					// Any other stateToGo cancels the pending exit and reopens the buttons.
					smallDelay = 0f;
					stateEnd = false;
					
					_enableInputs();
				}
			}
		}
	}
	
	void OnLoadingOutEnded( Component sender ) {
		_enableInputs();
		
		HudEventsManager.Instance.AddListener( this, "TitleButtonConfig_Tap" );
		HudEventsManager.Instance.AddListener( this, "TitleButtonShop_Tap" );
		HudEventsManager.Instance.AddListener( this, "TitleButtonTap2Start_Tap" );
		HudEventsManager.Instance.AddListener( this, "ButtonTerms_Tap" );
	}
}

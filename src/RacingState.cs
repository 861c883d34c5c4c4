/*
 * Runs one race scene from setup to the hand-off to the next menu. Start builds the player's car
 * with its paint, shadow, controller panel and cameras, then registers handlers by name.
 * OnCarReady fades out, sets up rankings and listens for finish or failure, and OnLoadingOutEnded
 * starts the race, after the basic HUD tutorial if it has not been seen yet. A finish shows
 * banners, then a result screen, then a fade-in; a failure waits out the end delay and then for a
 * tap or key press before fading in. OnLoadingInEnded sets stateEnd, and the next Update picks the
 * following scene by mode, saves config and removes this component.
 */
using UnityEngine;

public class RacingState : MonoBehaviour {

	/// <summary>
	/// Number of racers, set in the scene. Start passes it to TheGame outside test runs, and
	/// OnCarReady replaces it in Single and Challenge modes with the AI count plus one.
	/// </summary>
	public int totalRanking;
	/// <summary>
	/// When true, Start leaves save data alone. If no car ID is set, Start stops right after
	/// registering sounds; with a car, it always uses the follow camera.
	/// </summary>
	public bool testRun;
	
	//
	// public members
	//
	public const string PrepareStarted = "OnRacingPrepared";
	/// <summary>
	/// RotateCameraStart is listened for on EventsManager only after a finish, to switch the follow
	/// camera to rotate mode.
	/// </summary>
	public const string RotateCameraStart = "OnRotateCameraStart";
	
	//
	// private members
	//
	private const float EndDelay = 3.0f;
	
	/// <summary>
	/// Scene components found by name in Start. Only one of the two cameras is enabled at a time,
	/// and sky.cam is pointed at the enabled one.
	/// </summary>
	private CarCameraFollow camFollow;
	private CarCameraFront camFront;
	private Skydome sky;
	/// <summary>
	/// controlHUD is the instantiated HUD root; controller is the panel parented under it, which
	/// PauseChangeControl replaces.
	/// </summary>
	private GameObject controlHUD;
	private GameObject controller;
	private GameObject speedoMeter;
	/// <summary>
	/// Holds the result screen created when the finish banners end.
	/// </summary>
	private GameObject resultScreenGO;
	
	/// <summary>
	/// stateEnd makes the next Update leave the scene; allowInputs lets a tap or key press end a
	/// failed race.
	/// </summary>
	private bool stateEnd;
	private bool allowInputs;
	/// <summary>
	/// Seconds left before a failed race accepts input. It is set to EndDelay (3 s) on finish or
	/// failure, and to -1 once spent or when Start aborts, so a positive value means still waiting.
	/// </summary>
	private float endDelay;
	/// <summary>
	/// Copied from TheGame in Start; used as keys for ScoresManager status updates.
	/// </summary>
	private int gameMode;
	private int gameLevel;
	private int currTrack;
	
	/// <summary>
	/// Registered only by RaceFinishedEvent. Input is enabled only while the end delay is still
	/// positive; once it has reached -1, allowInputs stays as it was.
	/// </summary>
	private void OnRotateCameraStart(Component sender)
	{
		if( camFollow ) {
			camFollow.StartRotateMode();
		}
		
		if( endDelay > 0.0f ) {
			allowInputs = true;
		}
	}
	
	/// <summary>
	/// Switches to the follow camera, stops the AI, starts the end delay, plays the finish sound
	/// and fades the music. A track still at OpenNotDone is marked completed and saved, so a track
	/// that is already completed is left as is. It then waits for the camera-rotate event and for
	/// the result banners to end.
	/// </summary>
	private void RaceFinishedEvent(Component sender)
	{
		if( camFollow ) {
			camFollow.SetEnable(true);
		}
		if( camFront ) {
			camFront.SetEnable(false);
		}
		
		CarAIManager.Instance.FinishedRacing();
		
		endDelay = EndDelay;
		
		AudioManager.Instance.PlayClip("Audios/SFX/UI/30_racefinish_environment",Vector3.zero);
		AudioManager.Instance.FadeMusic();
		
		// set status to complete
		if( ScoresManager.Instance().GetScore(gameMode,gameLevel,currTrack)._status == (int)TheGame._TrackStatus.OpenNotDone ) {
			ScoresManager.Instance().SetStatus(gameMode,gameLevel,currTrack, ScoresManager.STAGESCORE_STATUS_COMPLETED);
			ScoresManager.Instance().Save();
		}
		
		EventsManager.Instance.AddListener(this,RotateCameraStart);
		HudEventsManager.Instance.AddListener(this,"OnRaceResultBannersEnded");
	}
	
	/// <summary>
	/// Does the same camera, AI, delay and status steps as a finish. It enables input at once, so
	/// Update can end the race on a tap or key press after the delay, and it only waits for the
	/// failed banner to end.
	/// </summary>
	private void RaceFailedEvent(Component sender)
	{
		if( camFollow ) {
			camFollow.SetEnable(true);
		}
		if( camFront ) {
			camFront.SetEnable(false);
		}
		
		CarAIManager.Instance.FinishedRacing();
		
		endDelay = EndDelay;
		allowInputs = true;
		
		AudioManager.Instance.PlayClip("Audios/SFX/UI/18_crowdgroans",Vector3.zero);
		AudioManager.Instance.FadeMusic();
		
		// set status
		if( ScoresManager.Instance().GetScore(gameMode,gameLevel,currTrack)._status == (int)TheGame._TrackStatus.OpenNotDone ) {
			ScoresManager.Instance().SetStatus(gameMode,gameLevel,currTrack, ScoresManager.STAGESCORE_STATUS_COMPLETED);
			ScoresManager.Instance().Save();
		}
		
		HudEventsManager.Instance.AddListener(this,"OnRaceResultFailedEnded");
	}
	
	/// <summary>
	/// Shows the ad banner and instantiates the result screen from Resources. The listener for the
	/// screen closing is added only when the screen was created.
	/// </summary>
	private void OnRaceResultBannersEnded(Component sender)
	{
		GoogleAdMobScript.Show();
		
		GameObject resultScreenPref = (GameObject) Resources.Load("Prefabs/UI/RaceResultScreen");
		
		if( null != resultScreenPref ) {
			resultScreenGO = (GameObject) Instantiate(resultScreenPref);
			
			if( null != resultScreenGO ) {
				RaceResultScreen raceResultScript = resultScreenGO.GetComponentInChildren<RaceResultScreen>();
				if( raceResultScript ) {
					raceResultScript.Setup();
				}
				
				HudEventsManager.Instance.AddListener(this,"OnRaceResultScreenClosed");
			}
		}
	}
	
	private void OnRaceResultFailedEnded(Component sender)
	{
		GoogleAdMobScript.Show();
	}
	
	/// <summary>
	/// Starts the fade-in; its end, OnLoadingInEnded, sets stateEnd.
	/// </summary>
	private void OnRaceResultScreenClosed(Component sender)
	{
		HudEventsManager.Instance.AddListener(this,"OnLoadingInEnded");
		LoadingFader.Instance.StartFadeIn(false);
	}
	
	/// <summary>
	/// Pause-menu camera switch; sky.cam follows the camera that is now enabled.
	/// </summary>
	private void PauseUseCameraFollow(Component sender)
	{
		if( camFront ) {
			camFront.SetEnable(false);
		}
		if( camFollow ) {
			camFollow.SetEnable(true);
		}
		if( sky ) {
			sky.cam = camFollow.camera;
		}
	}
	
	private void PauseUseCameraFront(Component sender)
	{
		if( camFollow ) {
			camFollow.SetEnable(false);
		}
		if( camFront ) {
			camFront.SetEnable(true);
		}
		if( sky ) {
			sky.cam = camFront.camera;
		}
	}
	
	/// <summary>
	/// Rebuilds the controller panel after the control type changes in the pause menu. The old
	/// panel's listeners are removed and it is destroyed immediately, so it is gone before the
	/// replacement is created under the same name. The prefab follows the config value, and both
	/// accelerometer modes share the mobile panel.
	/// </summary>
	private void PauseChangeControl(Component sender)
	{
		TheGame._Config cfgData = TheGame.Instance.GetConfig();
		
		if( controller ) {
			ControllerPanel cp = (ControllerPanel) controller.GetComponent(typeof(ControllerPanel));
			cp.RemoveListeners();
			
			DestroyImmediate(controller);
		}
		
		if( cfgData.controller == (int) TheGame._Controller.AcceleRotate ) {
			GameObject prefab = (GameObject) Resources.Load("Prefabs/UI/ControllerPanel_Mobile");
			if( prefab ) {
				controller = (GameObject) Instantiate(prefab);	
			}
		} else if( cfgData.controller == (int) TheGame._Controller.AcceleStatic ) {
			GameObject prefab = (GameObject) Resources.Load("Prefabs/UI/ControllerPanel_Mobile");
			
			if( prefab ) {
				controller = (GameObject) Instantiate(prefab);	
			}
		} else if( cfgData.controller == (int) TheGame._Controller.SliderPadSlide ) {
			GameObject prefab = (GameObject) Resources.Load("Prefabs/UI/ControllerPanel_SliderPad");
			if( prefab ) {
				controller = (GameObject) Instantiate(prefab);	
			}
		} else if( cfgData.controller == (int) TheGame._Controller.VirtualPad ) {
			GameObject prefab = (GameObject) Resources.Load("Prefabs/UI/ControllerPanel");
			if( prefab ) {
				controller = (GameObject) Instantiate(prefab);					
			}
		}
		
		// If no config value matched, controller still refers to the destroyed panel, which
		// compares false in Unity, so no wiring is done.
		if( controller ) {
			controller.name = "ControllerPanel";
			controller.transform.parent = controlHUD.transform;
			controller.transform.localPosition = Vector3.zero;
			
			ControllerHUD conHUD = (ControllerHUD) controlHUD.GetComponent(typeof(ControllerHUD));
			ControllerPanel conPan = (ControllerPanel) controller.GetComponent(typeof(ControllerPanel));
			
			conHUD.controller = conPan;
			
			// update or reset speedoMeter input
			GameCar gameCar = (GameCar) Helpers.GetComponentByName("GameCar",typeof(GameCar));
			if( gameCar ) {
				GameObject gObj = Helpers.GetGameObjectInChild(controlHUD,"SpeedoMeter");
				SpeedoMeter meter = (SpeedoMeter) gObj.GetComponent(typeof(SpeedoMeter));
				if( meter ) {
					meter.car = gameCar;
					meter.gear = gameCar.gear;
				}
				GameObject gObj2 = Helpers.GetGameObjectInChild(controlHUD,"InputCamera");			
				conPan.inputCam = gObj2.camera;
				
				gameCar.SetController(conPan);
			}
		}
	}
	
	private int _checkUnlockCarPainting()
	{
		int _count = 0;
		
		return _count;
	}
	
	/// <summary>
	/// Unlocks one car based on the saved championship level: S.I. at the hard level, F.F. at the
	/// super level. A car already Ready or beyond is left alone, so the result is 1 only when a
	/// status changed and the unlock text was recorded, and 0 otherwise.
	/// </summary>
	private int _checkUnlockCar()
	{
		int _count = 0;
		
		int lvl = GameSaveData.Instance().GetChampLevel();
		
		if( lvl == TheGame.LEVEL_HARD ) {
			int st = GameSaveData.Instance().GetCarStatus((int)TheGame._CarList.SI);
			if( (int)TheGame._CarStatus.Ready > st ) {
				GameSaveData.Instance().SetCarStatus((int)TheGame._CarList.SI,(int)TheGame._CarStatus.Ready);
				TheGame.Instance.SetUnlockData("- Car S.I.");
				++_count;
			}
		} else if( lvl == TheGame.LEVEL_SUPER ) {
			int st = GameSaveData.Instance().GetCarStatus((int)TheGame._CarList.FF);
			if( (int)TheGame._CarStatus.Ready > st ) {
				GameSaveData.Instance().SetCarStatus((int)TheGame._CarList.FF,(int)TheGame._CarStatus.Ready);
				TheGame.Instance.SetUnlockData("- Car F.F.");
				++_count;
			}
		}
		
		return _count;
	}
	
	/// <summary>
	/// Replaces every material slot of the renderer with the single loaded material. A new array of
	/// the same length is built and assigned; for example, a wheel with two slots gets the paint
	/// twice. Objects without a renderer are skipped.
	/// </summary>
	private void _changeMaterial(ref GameObject gObj,string strMat)
	{		
		if( gObj.renderer ) {
			Material tmp = (Material) Resources.Load(strMat);
			Material[] tmpM = new Material[gObj.renderer.materials.Length];
			for( int k = 0 ; k < gObj.renderer.materials.Length ; ++k ) {
				tmpM[k] = tmp;
			}
			
			gObj.renderer.materials = tmpM;
		}
	}
	
	/// <summary>
	/// Instantiates the decal prefab, stores it in decalPref and parents it to the car body at zero
	/// local position and rotation, so it moves with the body.
	/// </summary>
	private void _addDecalsToCar(ref GameCar gameCar,string strDecal)
	{
		if( gameCar ) {
			GameObject prefab = (GameObject) Resources.Load(strDecal);
			if( prefab ) {
				// decal-GO
				gameCar.decalPref = (GameObject) Instantiate(prefab);
				
				if( gameCar.decalPref ) {
					gameCar.decalPref.transform.parent = gameCar.carBody.transform;
					gameCar.decalPref.transform.localPosition = Vector3.zero;
					gameCar.decalPref.transform.localRotation = Quaternion.identity;
				}
			}
		}
	}
	
	/// <summary>
	/// Picks one of three racing titles by track ID. Challenge mode switches at IDs 2 and 4, levels
	/// easy to super at 2 and 3, and the extra level at 3 and 5. For example, track 3 plays
	/// Racing02 in a challenge and on the extra level, but Racing03 on the easy level. Unknown
	/// levels always get Racing01.
	/// </summary>
	private void _checkRacingMusic(int _gLevel)
	{
		if( TheGame.Instance.GetMode() == (int)TheGame._Mode.Chall ) {
			if( TheGame.Instance.GetTrackID() >= 4 ) {
				AudioManager.Instance.PlayTitle("Racing03");
			} else if( TheGame.Instance.GetTrackID() >= 2 ) {
				AudioManager.Instance.PlayTitle("Racing02");
			} else {
				AudioManager.Instance.PlayTitle("Racing01");
			}
			return;
		}
		
		switch( _gLevel )
		{
		case TheGame.LEVEL_EASY:	// car
		case TheGame.LEVEL_NORMAL:	// v8
		case TheGame.LEVEL_HARD:	// si 
		case TheGame.LEVEL_SUPER:	// ff
			if( TheGame.Instance.GetTrackID() > 2 ) {
				AudioManager.Instance.PlayTitle("Racing03");
			} else if( TheGame.Instance.GetTrackID() > 1 ) {
				AudioManager.Instance.PlayTitle("Racing02");
			} else {
				AudioManager.Instance.PlayTitle("Racing01");
			}
			break;
		case TheGame.LEVEL_EXTRA:	// rb
			if( TheGame.Instance.GetTrackID() > 4 ) {
				AudioManager.Instance.PlayTitle("Racing03");
			} else if( TheGame.Instance.GetTrackID() > 2 ) {
				AudioManager.Instance.PlayTitle("Racing02");
			} else {
				AudioManager.Instance.PlayTitle("Racing01");
			}
			break;
		default:
			AudioManager.Instance.PlayTitle("Racing01");
			break;
		}
	}
	
	void Start ()
	{
		gameMode = TheGame.Instance.GetMode();
		if( TheGame.Instance.GetMode() == (int)TheGame._Mode.Champ ) {
			gameLevel = TheGame.Instance.GetChampLevel();
		} else {
			gameLevel = TheGame.Instance.GetLevel();
		}
		currTrack = TheGame.Instance.GetTrackID();
		
		int carID = -1, paintID = 0;
		bool modifiedData = false;
		
		// Save data is changed only in real races. A new championship resets the saved rank to
		// totalRanking and the drift bonus to 0, and a Single track moves from OpenNewbie to
		// OpenNotDone.
		if( false == testRun ) {
			TheGame.Instance.SetTotalRank(totalRanking);
			
			// pre-race mark
			if( gameMode == (int)TheGame._Mode.Champ ) { // champ
				if( TheGame.Instance.IsChampNewGame() == true ) {
					// reset rank
					GameSaveData.Instance().SetChampRank(totalRanking);	
					GameSaveData.Instance().SetChampDriftBonus(0);
				}
			} else if( gameMode == (int)TheGame._Mode.Single ) { // single
				// check track status
				int _tStat = GameSaveData.Instance().GetTrackStatus(currTrack);
				if( _tStat == (int)TheGame._TrackStatus.OpenNewbie ) {
					GameSaveData.Instance().SetTrackStatus(currTrack,(int)TheGame._TrackStatus.OpenNotDone);
					modifiedData = true;
				}
			} else if( gameMode == (int)TheGame._Mode.Chall ) { // challenge
				// no data to save
			}
		}
		
		// register car sounds
		AudioManager.Instance.AddSound("tireskid_concrete","Prefabs/Audios/sfx_tireskid_concrete");
		AudioManager.Instance.AddSound("tireskid_sandy","Prefabs/Audios/sfx_tireskid_sandy");
		AudioManager.Instance.AddSound("tireskid_snowy","Prefabs/Audios/sfx_tireskid_snowy");
		AudioManager.Instance.AddSound("tireroll_sandy","Prefabs/Audios/sfx_tireroll_sandy");
		AudioManager.Instance.AddSound("carbump01","Prefabs/Audios/sfx_carbump01");
		AudioManager.Instance.AddSound("carbump02","Prefabs/Audios/sfx_carbump02");
		AudioManager.Instance.AddSound("carbump03","Prefabs/Audios/sfx_carbump03");
		
		// prepare cars
		carID = TheGame.Instance.GetCarID();
		paintID = TheGame.Instance.GetPaintID();
		
		// Without a car ID, a test run simply stops here. A real race ends the state at once:
		// stateEnd true and endDelay -1 make the next Update go to the next scene.
		if( carID < 0 ) {
			if( true == testRun ) {
				Debug.LogWarning("RacingState : Test Run started !");
				return; // test-run no car-ID set
			}
		
			Debug.LogError("RacingState : GetCarID no car-ID found");
			Debug.LogError("RacingState : State going QUIT...");
			stateEnd = true;
			endDelay = -1.0f;
		    return;
		}
		
		// check car status
		if( GameSaveData.Instance().GetCarStatus(carID) == (int)TheGame._CarStatus.Newbie ) {
			GameSaveData.Instance().SetCarStatus(carID,(int)TheGame._CarStatus.Used);
			modifiedData = true;
		}
		
		TheGame._CarData carData = TheGame.Instance.GetCarData(TheGame.Instance.GetCarID());
		string prefabStr = "Prefabs/Cars/" + carData.prefab;
		
		// instantiate car
		Object tmpObj = Resources.Load(prefabStr);
		GameObject carGO = (GameObject) Instantiate(tmpObj);
		carGO.name = "GameCar";
		carGO.transform.position = new Vector3(0.0f,1.0f,-5.0f);
		
		// handle car data
		GameCar tmpCar = (GameCar) Helpers.GetComponentByName("GameCar",typeof(GameCar));
		tmpCar.CarID = carID;
		tmpCar.CarClass = carData.level;
		TheGame._PaintData paintData = TheGame.Instance.GetCarPaint(carID,paintID);
		string matStr = paintData.material;
		string decStr = paintData.prefab;
		
		// add mat or prefab
		if( matStr.Contains("Materials") ) {
			_changeMaterial(ref tmpCar.carBody,matStr);
			_changeMaterial(ref tmpCar.carWheelFL,matStr);	
			_changeMaterial(ref tmpCar.carWheelFR,matStr);
			_changeMaterial(ref tmpCar.carWheelRL,matStr);
			_changeMaterial(ref tmpCar.carWheelRR,matStr);
		}
		if( decStr.Contains("Prefabs") ) {
			_addDecalsToCar(ref tmpCar,decStr);	
		}
		
		// make it run on mobiles ?
		tmpCar.runOnMobile = TheGame.Instance.IsRunningMobile();
		
		// instantiate shadow
		tmpObj = Resources.Load("Prefabs/Effects/ShadowQuad");
		GameObject shadowGO = (GameObject) Instantiate(tmpObj);
		shadowGO.name = "CarShadow";
		CarShadow carShadow= (CarShadow) Helpers.GetComponentByName("CarShadow",typeof(CarShadow));
		carShadow.car = carGO.transform;
		
		// instantiate controller
		tmpObj = Resources.Load("Prefabs/UI/ControllerHUD");
		controlHUD = (GameObject) Instantiate(tmpObj);
		controlHUD.name = "ControllerHUD";
		
		// One of four controller panels is chosen from TheGame's settings. Each branch links the
		// speedometer to the car and parents the panel under the HUD; if none applies, the state
		// ends the same way as for a missing car.
		if( TheGame.Instance.UseAcceleRotate() == true ) {
			// load prefab
			tmpObj = Resources.Load("Prefabs/UI/ControllerPanel_Mobile");
			controller = (GameObject) Instantiate(tmpObj);
			controller.name = "ControllerPanel";
			
			// update or reset speedoMeter input
			GameObject gObj = Helpers.GetGameObjectInChild(controlHUD,"SpeedoMeter");
			SpeedoMeter meter = (SpeedoMeter) gObj.GetComponent(typeof(SpeedoMeter));
			if( meter ) {
				meter.car = tmpCar;
				meter.gear = tmpCar.gear;
			}
			
			controller.transform.parent = controlHUD.transform;
			controller.transform.localPosition = Vector3.zero;
		} else if( TheGame.Instance.UseAcceleStatic() == true ) {
			// load prefab
			tmpObj = Resources.Load("Prefabs/UI/ControllerPanel_Mobile");
			controller = (GameObject) Instantiate(tmpObj);
			controller.name = "ControllerPanel";
			
			// update or reset speedoMeter input
			GameObject gObj = Helpers.GetGameObjectInChild(controlHUD,"SpeedoMeter");
			SpeedoMeter meter = (SpeedoMeter) gObj.GetComponent(typeof(SpeedoMeter));
			if( meter ) {
				meter.car = tmpCar;
				meter.gear = tmpCar.gear;
			}
			
			controller.transform.parent = controlHUD.transform;
			controller.transform.localPosition = Vector3.zero;
		} else if( TheGame.Instance.UseSliderPad() == true ) {
			// load prefab
			tmpObj = Resources.Load("Prefabs/UI/ControllerPanel_SliderPad");
			controller = (GameObject) Instantiate(tmpObj);
			controller.name = "ControllerPanel";
			
			// update or reset speedoMeter input
			GameObject gObj = Helpers.GetGameObjectInChild(controlHUD,"SpeedoMeter");
			SpeedoMeter meter = (SpeedoMeter) gObj.GetComponent(typeof(SpeedoMeter));
			if( meter ) {
				meter.car = tmpCar;
				meter.gear = tmpCar.gear;
			}
			
			controller.transform.parent = controlHUD.transform;
			controller.transform.localPosition = Vector3.zero;
		} else if( TheGame.Instance.UseVirtualPad() == true ) {
			// load prefab
			tmpObj = Resources.Load("Prefabs/UI/ControllerPanel");
			controller = (GameObject) Instantiate(tmpObj);
			controller.name = "ControllerPanel";
			
			// update or reset speedoMeter input
			GameObject gObj = Helpers.GetGameObjectInChild(controlHUD,"SpeedoMeter");
			SpeedoMeter meter = (SpeedoMeter) gObj.GetComponent(typeof(SpeedoMeter));
			if( meter ) {
				meter.car = tmpCar;
				meter.gear = tmpCar.gear;
			}
			
			controller.transform.parent = controlHUD.transform;
			controller.transform.localPosition = Vector3.zero;
		}
		else {
			Debug.LogError("RacingState : No Controller found !!!");
			Debug.LogError("RacingState : State going QUIT...");
			
			stateEnd = true;
			endDelay = -1.0f;
		    return;
		}
		
		// Links the HUD, panel, input camera and car so the panel's input reaches the car.
		ControllerHUD conHUD = (ControllerHUD) controlHUD.GetComponent(typeof(ControllerHUD));
		ControllerPanel conPan = (ControllerPanel) controller.GetComponent(typeof(ControllerPanel));
		
		conHUD.controller = conPan;
		
		GameObject gObj2 = Helpers.GetGameObjectInChild(controlHUD,"InputCamera");			
		conPan.inputCam = gObj2.camera;
		
		tmpCar.SetController(conPan);
		
		// setup camera
		camFollow = (CarCameraFollow) Helpers.GetComponentByName("CarCameraFollow",typeof(CarCameraFollow));
		camFront = (CarCameraFront) Helpers.GetComponentByName("CarCameraFront",typeof(CarCameraFront));
		sky = (Skydome) Helpers.GetComponentByName("Skydome",typeof(Skydome));
		
		TheGame._Config cfgData = TheGame.Instance.GetConfig();
		
		// A test run always uses the follow camera. A real race gives both cameras the car and
		// enables one of them by the configured camera style.
		if( true == testRun ) {
			GameObject obj = Helpers.GetGameObjByName("GameCar");
			camFollow.car = obj.transform;
			camFollow.SetEnable(true);
			camFront.SetEnable(false);
			sky.cam = camFollow.camera;
		} else {
			GameObject obj = Helpers.GetGameObjByName("GameCar");
			camFollow.car = obj.transform;
			camFront.car = obj.transform;
			
			if( cfgData.camStyle == (int) TheGame._CameraStyle.Horizontal ) {
				camFollow.SetEnable(true);
				camFront.SetEnable(false);
				
				if( sky ) {
					sky.cam = camFollow.camera;
				}
			} else {
				camFront.SetEnable(true);
				camFollow.SetEnable(false);
				
				if( sky ) {
					sky.cam = camFront.camera;
				}
			}
		}
		
		// Writes the save once for all the changes made in Start.
		if( true == modifiedData ) {
			GameSaveData.Instance().Save();
		}
		
		_checkRacingMusic(gameLevel);
		
		// add event-listeners
		EventsManager.Instance.AddListener(this,"OnCarReady");
		HudEventsManager.Instance.AddListener(this,"PauseUseCameraFollow");
		HudEventsManager.Instance.AddListener(this,"PauseUseCameraFront");
		HudEventsManager.Instance.AddListener(this,"PauseChangeControl");
		HudEventsManager.Instance.AddListener(this,"PauseMenuEnded");
		
		stateEnd = false;
		allowInputs = false;
		
		GoogleAdMobScript.Request((int)TheGame._AdMobId.BlueBar);
	}

	void Update () {
		// While stateEnd is set, Update does the hand-off: it resets the race status, picks the
		// next scene by mode, saves config and destroys this component, returning before any race
		// logic.
		if( stateEnd == true ) {
			
			// prepare for next state
			TheGame.Instance.SetRaceStatus(TheGame.RACE_STATUS.NONE);
			
			if( TheGame.Instance.GetMode() == (int)TheGame._Mode.Champ ) {
				int champTrack = GameSaveData.Instance().GetChampTrack();
				int maxTrack = TheGame.Instance.GetTrackDataCount(GameSaveData.Instance().GetChampLevel());
				
				// champTrack at or past the level's track count means the championship is over. A
				// top-three rank then runs the unlock checks, and saves only if something was
				// unlocked. For example, with 4 tracks, champTrack 4 and rank 2 at the hard level,
				// S.I. is unlocked if it is not yet Ready, before going to ChampionStartMenu.
				if( champTrack >= maxTrack ) {
					// set unlock carpaint or car
					
					int _unlockCount = 0;
					
					if( TheGame.Instance.GetRank() <= 3 ) { // get 1st, 2nd or 3rd position
						_unlockCount += _checkUnlockCarPainting();
						_unlockCount += _checkUnlockCar();
						
						if( _unlockCount > 0 ) {
							// save data
							GameSaveData.Instance().Save();
						}
					}
					
					StateManager.Instance.Goto("ChampionStartMenu","loading");	
				} else {
					LoadingFader.Instance.Rewind();
					StateManager.Instance.Goto("ChampionTrackInfo","loading");
				}
			} else if( TheGame.Instance.GetMode() == (int)TheGame._Mode.Single ) {
				LoadingFader.Instance.Rewind();
				
				// A Single race during the tutorial marks the tutorial complete and returns to
				// game selection.
				if( TheGame.Instance.IsTutorActive() == true ) {
					TheGame.Instance.SetTutorStatus((int)TheGame._TutorStat.Complete);
					StateManager.Instance.Goto("GameSelection","loading");	
				} else {
					StateManager.Instance.Goto("TrackSelection","loading");
				}
			} else if( TheGame.Instance.GetMode() == (int)TheGame._Mode.Chall ) {
				LoadingFader.Instance.Rewind();
				
				StateManager.Instance.Goto("ChallengeStartMenu","loading");
			}
			
			TheGame.Instance.SaveConfig();
				
			// Only this component is destroyed, not its GameObject; the remaining lines still run
			// in this call.
			Object.DestroyObject(this);
			
			// fade in banners
			GoogleAdMobScript.Show();
			
			// clean sounds
			AudioManager.Instance.CleanSoundList();
			return;
		}
		
		// Only a failed race needs work here; the other statuses are handled through events.
		if( TheGame.Instance.RaceIsStarted() == true ) {
			// OnCarReady take over
		} else if( TheGame.Instance.RaceIsFailed() == true ) {
			// Counts down the end delay, setting it to -1 when less than one frame remains. For
			// example, 3.0 s at 0.02 s per frame becomes -1 after about 150 frames, and input
			// checks start on the next frame.
			if( endDelay > 0.0f ) {
				endDelay -= Time.deltaTime;
				
				if( endDelay < Time.deltaTime ) {
					endDelay = -1.0f;
					// we have to wait for controller to give hand
				}
				
				return;
			}
			
			if( true == allowInputs ) {
				// all users have to click complete lap or time out manually to get results...
				bool pressed = false;
				
				// On mobile, only a touch that began this frame counts; elsewhere any key held
				// down does. allowInputs is cleared right away, so the fade is started only once.
				if( TheGame.Instance.IsRunningMobile() == true ) {
					foreach(Touch touch in Input.touches) {
						if( touch.phase == TouchPhase.Began ) {
							pressed = true;
							break;
						}
					}
				} else if( Input.anyKey ) {
					pressed = true;
				}
				
				if( true == pressed ) {
					allowInputs = false;
				
					// fade and jump to results
					HudEventsManager.Instance.AddListener(this,"OnLoadingInEnded");
					LoadingFader.Instance.StartFadeIn(false);
					
					AudioManager.Instance.FadeMusic();
				}
			}
		} else if( TheGame.Instance.RaceIsTimeOut() == true ) {
			// OnFinish else the ControlMenu take over
		} else if( TheGame.Instance.RaceIsFinished() == true ) {
			// OnFinish else the ControlMenu take over
		} else { 
			// none of the above !		
		}
	}
	
	//
	// listeners
	//
	private void OnCarReady(Component sender)
	{
		// fade in effect
		HudEventsManager.Instance.AddListener(this,"OnLoadingOutEnded");
		// Fades out the loading screen when the car is ready; the end of the fade goes to
		// OnLoadingOutEnded.
		LoadingFader.Instance.StartFadeOut();
		
		// prepare AIs
		CarAIManager.Instance.PrepareRankings();
		
		// set ranking calc...
		if( TheGame.Instance.GetMode() == (int)TheGame._Mode.Single ||
			TheGame.Instance.GetMode() == (int)TheGame._Mode.Chall ) {
			// resync the rank from AIList
			TheGame.Instance.SetTotalRank(CarAIManager.Instance.Count+1);
			
			// dispatch the new rank...
			GameObject carGO = Helpers.GetGameObjByName("GameCar");
			
			// In Single and Challenge modes, the total rank is the AI count plus one and the
			// player starts last. For example, 5 AI cars give rank 6 of 6, announced through
			// OnRankingChanged.
			if( carGO ) {
				GameCar gCar = carGO.GetComponent<GameCar>();
				
				if( gCar ) {
					gCar.SetCurrRanking(CarAIManager.Instance.Count+1);
					EventsManager.Instance.Dispatch(gCar,"OnRankingChanged");
				}
			}
		}
		
		// set listeners (includes finished racing...)
		EventsManager.Instance.AddListener(this,"RaceFinishedEvent");
		// The finish and failure handlers are registered only now, after the car is ready.
		EventsManager.Instance.AddListener(this,"RaceFailedEvent");
		
		// Clearing the new-game flag keeps later races of the same championship from resetting the
		// saved rank in Start.
		if( TheGame.Instance.IsChampNewGame() == true ) {
			TheGame.Instance.SetChampNewGame(false);
		}
	}
	
	/// <summary>
	/// Reached from both the result-screen fade and the failed-race fade. Setting stateEnd hands
	/// control to Update's scene change on the next frame, and a different ad is requested.
	/// </summary>
	private void OnLoadingInEnded(Component sender)
	{
		// wait now for button press event
		stateEnd = true;
		
		GoogleAdMobScript.Request((int)TheGame._AdMobId.RecBar);
	}
	
	/// <summary>
	/// If the BasicHUD bit is missing from the tutorial flags, the tutorial is shown and the race
	/// waits for it to end; otherwise the race starts at once.
	/// </summary>
	private void OnLoadingOutEnded(Component sender)
	{
		int exID = TheGame.Instance.GetTutorExID();
		
		if( (exID & (int)TheGame._TutorExId.BasicHUD) == 0 ) {
			HudEventsManager.Instance.Dispatch(this,"OnTutorShowBasicHUD");
			
			// listen to tutor end...
			HudEventsManager.Instance.AddListener(this,"OnTutorShowBasicHUDEnded");
		} else {
			TheGame.Instance.SetRaceStatus(TheGame.RACE_STATUS.STARTED);
			HudEventsManager.Instance.Dispatch(this,PrepareStarted);
		}
	}
	
	/// <summary>
	/// Sets the tutorial flag and saves config if the bit is still missing, then starts the race
	/// the same way as OnLoadingOutEnded.
	/// </summary>
	private void OnTutorShowBasicHUDEnded(Component sender)
	{
		if( (TheGame.Instance.GetTutorExID() & (int)TheGame._TutorExId.BasicHUD) == 0 ) {
			TheGame.Instance.SetTutorExID((int)TheGame._TutorExId.BasicHUD);
			TheGame.Instance.SaveConfig();
		}
		
		TheGame.Instance.SetRaceStatus(TheGame.RACE_STATUS.STARTED);
		HudEventsManager.Instance.Dispatch(this,PrepareStarted);	
	}
}

// The player's scenes and prefabs: what the engine's scene files and Resources folder hold for the
// game's scripts, with blank placeholder art (plain materials named after their objects).
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Path of the click clip that every Button loads for its AudioSource. It heads Clips, so the
	/// first loop of Register adds it before any button is built.
	/// </summary>
	const string Click = "Audios/SFX/UI/click";

	/// <summary>
	/// Car sound names. For each name, Register adds a blank clip and a prefab that plays it:
	/// "sfx_carbump01" gives the clip "Audios/SFX/Cars/sfx_carbump01" and the prefab
	/// "Prefabs/Audios/sfx_carbump01".
	/// </summary>
	static readonly string[] Sounds = {
		"sfx_tireskid_concrete", "sfx_tireskid_sandy", "sfx_tireskid_snowy", "sfx_tireroll_sandy",
		"sfx_carbump01", "sfx_carbump02", "sfx_carbump03",
	};

	/// <summary>
	/// Full resource paths that each get a blank AudioClip. The music paths here are the ones
	/// TheGame's Awake names as music titles, and "01_touched" is the one PlayTouched plays.
	/// </summary>
	static readonly string[] Clips = {
		Click, "Audios/Music/menu", "Audios/Music/racing01", "Audios/Music/racing02", "Audios/Music/racing03",
		"Audios/SFX/UI/01_touched", "Audios/SFX/UI/tap2start", "Audios/SFX/UI/30_racefinish_environment",
		"Audios/SFX/UI/18_crowdgroans",
	};

	/// <summary>
	/// Full resource paths that each get a blank Material.
	/// </summary>
	static readonly string[] Materials = {
		"Materials/UI/ui_champicon_bronze", "Materials/UI/ui_champicon_silver", "Materials/UI/ui_champicon_gold",
		"Materials/UI/ui_loading_tutors_01", "Materials/UI/ui_loading_tutors_02",
		"Materials/UI/ui_loading_tutors_03", "Materials/UI/ui_loading_tutors_04",
	};

	/// <summary>
	/// Title-screen car prefabs. Each is registered under "Prefabs/Cars/" and built as one
	/// placeholder named after the car.
	/// </summary>
	static readonly string[] TitleCars = { "TitleMinicR01", "TitleMartiniR01", "TitleInfinionR01", "TitleFocusR01", "TitleStratoR01" };

	/// <summary>
	/// Registers in this order: resources, then prefab builders, then scenes, then whatever the
	/// game data names. The builders are passed as delegates, so their bodies do not run here. That
	/// is why a builder may load a path registered anywhere in this method.
	/// </summary>
	public static void Register()
	{
		foreach (string path in Clips) Resources.Register(path, new AudioClip());
		foreach (string path in Materials) Resources.Register(path, new Material());
		// Both sound and clip are new on each pass, so each prefab's lambda builds its own sound
		// with its own clip.
		foreach (string sound in Sounds)
		{
			string clip = "Audios/SFX/Cars/" + sound;
			Resources.Register(clip, new AudioClip());
			Resources.RegisterPrefab("Prefabs/Audios/" + sound, () => Sound(sound, clip));
		}
		// For example, "Prefabs/Cars/TitleMinicR01" builds a placeholder named "TitleMinicR01".
		foreach (string car in TitleCars) Resources.RegisterPrefab("Prefabs/Cars/" + car, () => Art(car));

		Resources.RegisterPrefab("Prefabs/LoadingFader", LoadingFader);
		// DebugText has a GUIText and no renderer, so Look prints its text but no material.
		Resources.RegisterPrefab("Prefabs/DebugText", () => { GameObject go = Obj("DebugText"); go.AddComponent<GUIText>(); return go; });
		// The shadow's car field stays unset here.
		Resources.RegisterPrefab("Prefabs/Effects/ShadowQuad", () => { GameObject go = Art("ShadowQuad"); go.AddComponent<CarShadow>(); return go; });
		Resources.RegisterPrefab("Prefabs/UI/ControllerHUD", ControllerHUD);
		// The three panels differ only in their pads: two, three or four buttons, laid out left to
		// right by Panel.
		Resources.RegisterPrefab("Prefabs/UI/ControllerPanel_Mobile", () => Panel("PadAccel", "PadBrake"));
		Resources.RegisterPrefab("Prefabs/UI/ControllerPanel_SliderPad", () => Panel("PadSlider", "PadAccel", "PadBrake"));
		Resources.RegisterPrefab("Prefabs/UI/ControllerPanel", () => Panel("PadLeft", "PadRight", "PadAccel", "PadBrake"));
		Resources.RegisterPrefab("Prefabs/UI/RaceResultScreen", RaceResultScreen);
		Resources.RegisterPrefab("Prefabs/UI/TutorialExOverlay", TutorialExOverlay);
		Resources.RegisterPrefab("Prefabs/UI/TutorialIndicator", () => Art("TutorialIndicator"));

		// Scene builders are stored by name. Player's Main loads "Title" first.
		Engine.RegisterScene("Title", Title);
		Engine.RegisterScene("TrackSelection", TrackSelection);
		Engine.RegisterScene("Scores", Scores);
		// RaceLoad is a scene with one object that holds the RaceLoad script.
		Engine.RegisterScene("RaceLoad", () => Obj("RaceLoad").AddComponent<RaceLoad>());

		// The game's data names the cars, their paints and the race scenes.
		TheGame game = TheGame.Instance;
		// Runs once per _CarList member, five now, and uses the same number to index TheGame's car
		// and paint tables. Those tables need at least as many entries as the enum.
		for (int car = 0; car < System.Enum.GetNames(typeof(TheGame._CarList)).Length; car++)
		{
			// data and paint are declared inside the loop, so each lambda keeps its own car's
			// values. Car 1 gives the prefab "Prefabs/Cars/RaceV8", the material
			// "Materials/Cars/paint_v8_01" and the decal "Prefabs/Decals/decal_v8_01".
			TheGame._CarData data = game.GetCarData(car);
			// Only paint 0 of each car is registered.
			TheGame._PaintData paint = game.GetCarPaint(car, 0);
			Resources.RegisterPrefab("Prefabs/Cars/" + data.prefab, () => Car(data.prefab));
			Resources.Register(paint.material, new Material());
			Resources.RegisterPrefab(paint.prefab, () => Art("Decal"));
		}
		// Runs over levels LEVEL_EASY (1) to LEVEL_EXTRA (5).
		for (int level = TheGame.LEVEL_EASY; level <= TheGame.LEVEL_EXTRA; level++)
		{
			// One struct is reused by ref, and each successful GetTrackData call overwrites all
			// three of its fields.
			TheGame._TrackData track = new TheGame._TrackData();
			// Stops at the first id that GetTrackData rejects, which equals the level's track
			// count. Easy has five scenes, so ids 0 to 4 are registered.
			for (int id = 0; game.GetTrackData(level, id, ref track); id++)
			{
				// A mirrored scene shares its track's icon and details. So "easy_01_m" registers
				// "Materials/UI/ui_track_easy_01" a second time, with a new material.
				Resources.Register("Materials/UI/" + track.icon, new Material());
				Resources.Register("Materials/UI/" + track.details, new Material());
				// Every track scene, mirrored or not, is built by the same Race.
				Engine.RegisterScene(track.scene, Race);
			}
		}
		List<string> tracks = new List<string>();
		// Each successful call puts a new list in tracks, and the call returns false past the last
		// challenge. The five challenge scenes are all track scenes already registered above, so
		// they are registered again with the same builder.
		for (int chall = 0; game.GetChallengeTracks(chall, ref tracks); chall++)
			foreach (string scene in tracks) Engine.RegisterScene(scene, Race);
	}

	/// <summary>
	/// With no parent, the object sits at the root.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	// A blank placeholder: a renderer with a plain material.
	static GameObject Art(string name, GameObject parent = null)
	{
		// The material is named after the object, and that name is what Look prints after
		// "material=".
		GameObject go = Obj(name, parent);
		go.AddComponent<Renderer>().material = new Material { name = name };
		return go;
	}

	/// <summary>
	/// Puts a TextMesh on a new object. The builders pass string.Empty for texts that the scripts
	/// fill in.
	/// </summary>
	static TextMesh Text(string name, string text, GameObject parent = null)
	{
		TextMesh mesh = Obj(name, parent).AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	static Camera Cam(string name, GameObject parent = null)
	{
		return Obj(name, parent).AddComponent<Camera>();
	}

	/// <summary>
	/// The clip is loaded when the prefab is built, so its path must be registered by then, and the
	/// cast expects an AudioClip at that path.
	/// </summary>
	static GameObject Sound(string name, string clip)
	{
		GameObject go = Obj(name);
		go.AddComponent<AudioSource>().clip = (AudioClip)Resources.Load(clip);
		return go;
	}

	/// <summary>
	/// A button at a screen point: a tinted placeholder, a click sound and a box collider that the
	/// camera's ray reaches.
	/// </summary>
	static ButtonBasic Button(string name, float x, float y, Camera cam, GameObject parent = null)
	{
		// x and y are the button's point. On a phone, Player.Tap touches the position plus the
		// collider's center, which this code never sets. A tap on TitleButtonTap2Start therefore
		// goes to the position (480, 200) plus that center.
		GameObject go = Art(name, parent);
		go.transform.position = new Vector3(x, y, 10f);
		go.AddComponent<AudioSource>().clip = (AudioClip)Resources.Load(Click);
		// The collider is 120 by 50, around that point.
		go.AddComponent<BoxCollider>().size = new Vector3(120f, 50f, 1f);
		// The button is enabled and given the camera for its ray. The four colors are for idle,
		// over, down and disabled; the disabled one is a half-transparent gray.
		ButtonBasic button = go.AddComponent<ButtonBasic>();
		button.isEnable = true;
		button.inputCamera = cam;
		button.colorIdle = new Color(1f, 1f, 1f, 1f);
		button.colorOver = new Color(0.9f, 0.9f, 0.6f, 1f);
		button.colorDown = new Color(0.6f, 0.6f, 0.6f, 1f);
		button.colorDisable = new Color(0.5f, 0.5f, 0.5f, 0.3f);
		return button;
	}

	/// <summary>
	/// An animation whose only event calls endEvent at the clip's last moment. In Title this means
	/// "OnAudioPlaySFX" gets the string "Audios/SFX/UI/tap2start" at 0.5 seconds.
	/// </summary>
	static AnimationClip Clip(float length, string endEvent, string parameter = "")
	{
		AnimationClip clip = new AnimationClip { length = length };
		clip.AddEvent(new AnimationEvent { functionName = endEvent, time = length, stringParameter = parameter });
		return clip;
	}

	/// <summary>
	/// A fader child with an animator that holds one 0.5-second clip under the given name. It
	/// starts inactive, so it shows nothing until something activates it.
	/// </summary>
	static GameObject Fade(GameObject fader, string name, string clip, string endEvent)
	{
		GameObject go = Art(name, fader);
		go.AddComponent<Animator>().AddClip(Clip(0.5f, endEvent), clip);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Every part of the fader starts inactive. The fade-in and fade-out scripts sit on the objects
	/// whose clips end with the events "OnLoadingFadeInEnded" and "OnLoadingFadeOutEnded".
	/// </summary>
	static GameObject LoadingFader()
	{
		GameObject fader = Obj("LoadingFader");
		Fade(fader, "LoadingBlackIn", "LoadingFadeIn", "OnLoadingFadeInEnded").AddComponent<LoadingFadeIn>();
		Fade(fader, "LoadingBlackOut", "LoadingFadeOut", "OnLoadingFadeOutEnded").AddComponent<LoadingFadeOut>();
		Art("LoadingCircle", fader).SetActive(false);
		Text("LoadingText", "LOADING...", fader).gameObject.SetActive(false);
		Art("LoadingTutor", fader).SetActive(false);
		return fader;
	}

	/// <summary>
	/// The tap-to-start prompt has an animator whose clip ends with the tap2start sound event, and
	/// an AudioEvents component on the same object.
	/// </summary>
	static void Title()
	{
		Camera cam = Cam("UICamera");
		GameObject tap = Art("TapToStart");
		Animator anim = tap.AddComponent<Animator>();
		anim.AddClip(Clip(0.5f, "OnAudioPlaySFX", "Audios/SFX/UI/tap2start"), "titleTap2Start_trigger");
		tap.AddComponent<AudioEvents>();

		Title title = Obj("Title").AddComponent<Title>();
		title.buttonStart = Button("TitleButtonTap2Start", 480f, 200f, cam);
		title.buttonOptions = Button("TitleButtonConfig", 880f, 600f, cam);
		title.buttonTerms = Button("ButtonTerms", 100f, 40f, cam);
		// startButton is the game object of buttonStart, so both fields reach the same button.
		title.startButton = title.buttonStart.gameObject;
		title.tapToStartAnim = anim;
		title.txtDalrovik = Text("TextCopyright", "(c) placeholder studio");
		title.txtTerms = Text("TextTerms", "TERMS OF SERVICE");
		title.txtVersion = Text("TextVersion", "v1.0");
	}

	/// <summary>
	/// The texts of the level and next buttons are children of those buttons and start empty.
	/// </summary>
	static void TrackSelection()
	{
		Camera cam = Cam("UICamera");
		TrackSelection screen = Obj("TrackSelection").AddComponent<TrackSelection>();
		screen.trackLayout = Art("TrackLayout");
		screen.trackDetails = Art("TrackDetails");
		screen.iconLocked = Art("IconLocked");
		screen.newPostNote = Art("NewPostNote");
		screen.iconRanking = Art("IconRanking");
		screen.labelMirror = Text("LabelMirror", "MIRROR").gameObject;
		screen.arrowLeft = Button("TrackLeftButton", 60f, 320f, cam);
		screen.arrowRight = Button("TrackRightButton", 900f, 320f, cam);
		screen.buttonBack = Button("TrackBackButton", 80f, 40f, cam);
		screen.buttonNext = Button("TrackNextButton", 880f, 40f, cam);
		screen.buttonLevel = Button("TrackButtonLevel", 480f, 560f, cam);
		screen.textGameMode = Text("TextGameMode", "SINGLE RACE");
		screen.textButtonLevel = Text("TextButtonLevel", string.Empty, screen.buttonLevel.gameObject);
		screen.textRankCar = Text("TextRankCar", string.Empty);
		screen.textButtonNext = Text("TextButtonNext", string.Empty, screen.buttonNext.gameObject);
		screen.textBestTimes = Text("TextBestTimes", string.Empty);
		screen.textClass = Text("TextClass", string.Empty);
		screen.textPoints = Text("TextPoints", string.Empty);
		// Two tutor hints, in this order.
		screen.tutorIndexList = new List<GameObject> { Art("B01_GoTutorLevel"), Art("B03_GoTutorTrack") };
	}

	/// <summary>
	/// Only one title of each ON/OFF pair stays active: championship shows ON, while single and
	/// drift show OFF.
	/// </summary>
	static void Scores()
	{
		Camera cam = Cam("UICamera");
		ScoresView view = Obj("Scores").AddComponent<ScoresView>();
		view.buttonChamp = Button("ScoresButtonChamp", 200f, 580f, cam);
		view.buttonSingle = Button("ScoresButtonSingle", 480f, 580f, cam);
		view.buttonDrift = Button("ScoresButtonDrift", 760f, 580f, cam);
		view.buttonBack = Button("ScoresButtonBack", 80f, 40f, cam);
		view.scrollIndicator = Art("ScrollIndicator");
		// The top of the scroll bar is above its bottom: 500 against 100.
		view.scrollBarTop = 500f;
		view.scrollBarBottom = 100f;
		view.titleChampON = Text("TitleChampON", "CHAMPIONSHIP").gameObject;
		view.titleChampOFF = Text("TitleChampOFF", "championship").gameObject;
		view.titleSingleON = Text("TitleSingleON", "SINGLE RACE").gameObject;
		view.titleSingleOFF = Text("TitleSingleOFF", "single race").gameObject;
		view.titleDriftON = Text("TitleDriftON", "DRIFT").gameObject;
		view.titleDriftOFF = Text("TitleDriftOFF", "drift").gameObject;
		view.titleSingleON.SetActive(false);
		view.titleDriftON.SetActive(false);
		view.titleChampOFF.SetActive(false);
	}

	// A race scene: the track, five AI cars, the two car cameras and the sky.
	static void Race()
	{
		Art("Track");
		GameObject ai = Obj("CarAIManager");
		ai.AddComponent<CarAIManager>();
		// Makes five AI cars as children of the manager, at x 3, 6, 9, 12 and 15.
		// CarAIManager.PrepareRankings later lists only the active ones.
		for (int i = 1; i <= 5; i++) Art("AICar0" + i, ai).transform.position = new Vector3(3f * i, 0f, 0f);
		// The car fields of both camera scripts stay unset, so their Update moves nothing until a
		// car is given.
		Cam("CarCameraFollow").gameObject.AddComponent<CarCameraFollow>();
		Cam("CarCameraFront").gameObject.AddComponent<CarCameraFront>();
		Art("Skydome").AddComponent<Skydome>();
		// Six places: the five AI cars above and one more.
		Obj("RacingState").AddComponent<RacingState>().totalRanking = 6;
	}

	/// <summary>
	/// The player's car: a GameCar root with a body and four wheel placeholders as children.
	/// GameCar's Start dispatches "OnCarReady".
	/// </summary>
	static GameObject Car(string name)
	{
		GameObject root = Obj(name);
		GameCar car = root.AddComponent<GameCar>();
		car.carBody = Art("Body", root);
		car.carWheelFL = Art("WheelFL", root);
		car.carWheelFR = Art("WheelFR", root);
		car.carWheelRL = Art("WheelRL", root);
		car.carWheelRR = Art("WheelRR", root);
		return root;
	}

	/// <summary>
	/// The HUD's controller field is left null here, and the input camera is made as a child of the
	/// HUD.
	/// </summary>
	static GameObject ControllerHUD()
	{
		GameObject hud = Obj("ControllerHUD");
		hud.AddComponent<ControllerHUD>();
		Obj("SpeedoMeter", hud).AddComponent<SpeedoMeter>();
		Cam("InputCamera", hud);
		return hud;
	}

	/// <summary>
	/// Pads get no camera here. ControllerPanel gives each pad its inputCam and allows inputs once
	/// the race is prepared. Four pads sit at x 100, 300, 500 and 700, all at y 100.
	/// </summary>
	static GameObject Panel(params string[] pads)
	{
		GameObject panel = Obj("ControllerPanel");
		panel.AddComponent<ControllerPanel>();
		for (int i = 0; i < pads.Length; i++) Button(pads[i], 100f + 200f * i, 100f, null, panel);
		return panel;
	}

	static GameObject RaceResultScreen()
	{
		// The screen root is itself a placeholder, and the close button uses a camera made as the
		// root's child.
		GameObject root = Art("RaceResultScreen");
		RaceResultScreen screen = root.AddComponent<RaceResultScreen>();
		screen.textRank = Text("RaceResultRank", string.Empty, root);
		screen.buttonClose = Button("RaceResultButtonClose", 480f, 300f, Cam("ResultCamera", root), root);
		return root;
	}

	static GameObject TutorialExOverlay()
	{
		GameObject root = Art("TutorialExOverlay");
		TutorialExOverlay overlay = root.AddComponent<TutorialExOverlay>();
		// One tutorial page, made as a child of the overlay.
		overlay.pages = new List<GameObject> { Art("E01_ShowTrackSelect", root) };
		overlay.buttonClose = Button("TutorExButtonClose", 480f, 200f, Cam("TutorCamera", root), root);
		return root;
	}
}

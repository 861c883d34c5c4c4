/*
 * Holds the game session as one component on an object that survives scene loads: mode, level,
 * track, car, race status, tutorial state and the controller and camera config. Instance looks for
 * an object named TheGame and otherwise makes one. Awake keeps the first copy and destroys any
 * later one, so only the first loads config.txt and adds the music titles. Static tables give the
 * tracks, challenges, cars and paints. Track icons and details are derived from the scene names.
 * ScoresManager sizes its grid from _Mode and the track counts, and GameSaveData sizes its car
 * array from _CarList.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The game session: mode, level, track and car chosen, race status, tutorial state, the config
/// saved under persistentDataPath, and the track, car, paint and challenge data.
/// </summary>
public class TheGame : MonoBehaviour {

	/// <summary>
	/// None is 0 and Chall is 3; ScoresManager makes Chall + 1 mode rows.
	/// </summary>
	public enum _Mode { None, Champ, Single, Chall }
	public const int MODE_SINGLE = (int)_Mode.Single;

	/// <summary>
	/// Levels index _trackScenes directly, which is why that table's row 0 is empty.
	/// </summary>
	public const int LEVEL_EASY = 1,
					LEVEL_NORMAL = 2,
					LEVEL_HARD = 3,
					LEVEL_SUPER = 4,
					LEVEL_EXTRA = 5;

	/// <summary>
	/// Powers of two, so they combine in one int: HARD | EXTRA is 5.
	/// </summary>
	public const int UNLOCK_HARD = 1,
					UNLOCK_SUPER = 2,
					UNLOCK_EXTRA = 4;

	public const int TUTOR_SELECT_TRACK = 2;

	/// <summary>
	/// SetRaceStatus(int) casts to this enum by value, NONE being 0.
	/// </summary>
	public enum RACE_STATUS { NONE, STARTED, FAILED, TIMEOUT, FINISHED }
	/// <summary>
	/// Value 2 is left free: ScoresManager uses it for Completed on the same scale.
	/// </summary>
	public enum _TrackStatus { Locked = 0, OpenNewbie = 1, OpenNotDone = 3 }
	/// <summary>
	/// A new save gives its first two cars Newbie (2) and the rest Locked (0).
	/// </summary>
	public enum _CarStatus { Locked, Ready, Newbie, Used }
	/// <summary>
	/// The member count sizes the car arrays elsewhere, and the order matches _cars and _paints.
	/// </summary>
	public enum _CarList { Car, V8, SI, FF, RB }
	/// <summary>
	/// The config stores the index. A new config's 0 means AcceleRotate.
	/// </summary>
	public enum _Controller { AcceleRotate, AcceleStatic, SliderPadSlide, VirtualPad }
	public enum _CameraStyle { Horizontal, Vertical }
	public enum _TutorStat { Active, Complete }
	public enum _TutorExId { BasicHUD = 1 }
	/// <summary>
	/// Values are taken from GoogleAdMobScript's constants.
	/// </summary>
	public enum _AdMobId { BlueBar = GoogleAdMobScript.AD_BANNER, RecBar = GoogleAdMobScript.AD_FULLSCREEN }

	public struct _TrackData {
		public string scene, icon, details;
	}
	public struct _CarData {
		public string prefab;
		public int level;
		public string title;
	}
	public struct _PaintData {
		public string material, prefab;
	}
	/// <summary>
	/// A class, so GetConfig returns the live object. Changes to it reach the file only through
	/// SaveConfig.
	/// </summary>
	public class _Config {
		public int controller, camStyle;
	}

	private const string CONFIG_FILE = "config.txt";

	// Track scenes of each level, LEVEL_EASY to LEVEL_EXTRA; a scene ending in "_m" is mirrored and
	// shares the icon and details of its track.
	private static readonly string[][] _trackScenes = {
		new string[] { },
		new string[] { "easy_01", "easy_02", "easy_03", "easy_04", "easy_01_m" },
		new string[] { "normal_01", "normal_02", "normal_03", "normal_04", "normal_02_m" },
		new string[] { "hard_01", "hard_02", "hard_03", "hard_04", "hard_03_m" },
		new string[] { "super_01", "super_02", "super_03", "super_04", "super_01_m" },
		new string[] { "extra_01", "extra_02", "extra_03", "extra_04", "extra_05", "extra_02_m" },
	};

	/// <summary>
	/// One challenge: five scenes from five different levels.
	/// </summary>
	private static readonly string[][] _challenges = {
		new string[] { "easy_02", "normal_01", "hard_04", "super_01_m", "extra_03" },
	};

	// The car of each class, in _CarList order.
	private static readonly _CarData[] _cars = {
		new _CarData { prefab = "RaceCar", level = LEVEL_EASY, title = "Car" },
		new _CarData { prefab = "RaceV8", level = LEVEL_NORMAL, title = "V8" },
		new _CarData { prefab = "RaceSI", level = LEVEL_HARD, title = "S.I." },
		new _CarData { prefab = "RaceFF", level = LEVEL_SUPER, title = "F.F." },
		new _CarData { prefab = "RaceRB", level = LEVEL_EXTRA, title = "R.B." },
	};

	// One paint a car: a material for the body and wheels, and a decal on the body.
	private static readonly _PaintData[][] _paints = {
		new _PaintData[] { new _PaintData { material = "Materials/Cars/paint_car_01", prefab = "Prefabs/Decals/decal_car_01" } },
		new _PaintData[] { new _PaintData { material = "Materials/Cars/paint_v8_01", prefab = "Prefabs/Decals/decal_v8_01" } },
		new _PaintData[] { new _PaintData { material = "Materials/Cars/paint_si_01", prefab = "Prefabs/Decals/decal_si_01" } },
		new _PaintData[] { new _PaintData { material = "Materials/Cars/paint_ff_01", prefab = "Prefabs/Decals/decal_ff_01" } },
		new _PaintData[] { new _PaintData { material = "Materials/Cars/paint_rb_01", prefab = "Prefabs/Decals/decal_rb_01" } },
	};

	private static TheGame _instance = null;
	private static GameObject _container = null;

	/// <summary>
	/// Returns the instance it has, else an object named TheGame found by Helpers, else a new
	/// persistent object built here.
	/// </summary>
	public static TheGame Instance {
		get {
			if( _instance == null ) {
				_instance = Helpers.GetComponentByName( "TheGame", typeof(TheGame) ) as TheGame;
				if( _instance == null ) {
					_container = new GameObject();
					_container.name = "TheGame";
					_instance = _container.AddComponent( typeof( TheGame ) ) as TheGame;
					DontDestroyOnLoad( _container );
				}
			}
			return _instance;
		}
	}

	private int _mode = (int)_Mode.None;
	private int _level = LEVEL_EASY;
	/// <summary>
	/// -1 means no track or car has been chosen yet.
	/// </summary>
	private int _trackID = -1;
	private int _carID = -1;
	// Chosen by the car selection and challenge menus.
	private int _paintID = 0;
	private int _challengeID = 0;
	/// <summary>
	/// Set by SetTotalRank and shown by RaceResultScreen through GetRank.
	/// </summary>
	private int _totalRank;
	private bool _champNewGame;
	private string _unlockData = string.Empty;
	private RACE_STATUS _raceStatus = RACE_STATUS.NONE;

	private _Config _config = new _Config();
	private int _tutorID;
	/// <summary>
	/// Active is 0, so a new player starts with the tutorial on.
	/// </summary>
	private int _tutorStatus = (int)_TutorStat.Active;
	private int _tutorExID;

	/// <summary>
	/// A later copy is destroyed at once, so its config load and music setup never run.
	/// </summary>
	void Awake() {
		if( _instance && _instance != this ) {
			DestroyImmediate( gameObject );
		} else {
			_instance = this;
			DontDestroyOnLoad( gameObject );

			_loadConfig();

			// Names music titles for AudioManager; their paths are among those that Scenes
			// registers.
			AudioManager.Instance.AddMusicTitle( "Menu", "Audios/Music/menu" );
			AudioManager.Instance.AddMusicTitle( "Racing01", "Audios/Music/racing01" );
			AudioManager.Instance.AddMusicTitle( "Racing02", "Audios/Music/racing02" );
			AudioManager.Instance.AddMusicTitle( "Racing03", "Audios/Music/racing03" );
		}
	}

	static string _configPath() {
		return Path.Combine( Application.persistentDataPath, CONFIG_FILE );
	}

	// A missing file leaves the defaults of a new player.
	void _loadConfig() {
		string text;
		// An empty or missing file keeps the defaults. Otherwise every key must hold an integer,
		// because int.Parse throws on anything else.
		if( Helpers.LoadFromFile( _configPath(), out text, false ) && text.Length > 0 ) {
			_config.controller = int.Parse( Helpers.LoadValue( text, "controller", "config" ) );
			_config.camStyle = int.Parse( Helpers.LoadValue( text, "camStyle", "config" ) );
			_tutorID = int.Parse( Helpers.LoadValue( text, "tutorID", "config" ) );
			_tutorStatus = int.Parse( Helpers.LoadValue( text, "tutorStatus", "config" ) );
			_tutorExID = int.Parse( Helpers.LoadValue( text, "tutorExID", "config" ) );
		}
	}

	/// <summary>
	/// Writes the same five keys that _loadConfig reads, under the same "config" section.
	/// </summary>
	public void SaveConfig() {
		File.WriteAllText( _configPath(), "[config]\n"
			+ "controller=" + _config.controller + "\n"
			+ "camStyle=" + _config.camStyle + "\n"
			+ "tutorID=" + _tutorID + "\n"
			+ "tutorStatus=" + _tutorStatus + "\n"
			+ "tutorExID=" + _tutorExID + "\n" );
	}

	public int GetMode() { return _mode; }
	public void SetMode( int mode ) { _mode = mode; }
	public int GetLevel() { return _level; }
	public void SetLevel( int level ) { _level = level; }
	/// <summary>
	/// Read from the save data, not from this session's level.
	/// </summary>
	public int GetChampLevel() { return GameSaveData.Instance().GetChampLevel(); }
	public int GetTrackID() { return _trackID; }
	public void SetTrack( int trackID ) { _trackID = trackID; }
	public int GetCarID() { return _carID; }
	public void SetCar( int carID ) { _carID = carID; }
	public int GetPaintID() { return _paintID; }
	public int GetChallengeID() { return _challengeID; }

	/// <summary>
	/// "easy_01_m" gives the icon "ui_track_easy_01" and the details "ui_track_easy_01_details". An
	/// id out of range leaves data untouched and returns false, and that false ends the loops that
	/// walk ids upward.
	/// </summary>
	public bool GetTrackData( int level, int id, ref _TrackData data ) {
		if( id < 0 || id >= GetTrackDataCount( level ) ) {
			return false;
		}
		data.scene = _trackScenes[level][id];
		string track = data.scene.EndsWith( "_m" ) ? data.scene.Substring( 0, data.scene.Length - 2 ) : data.scene;
		data.icon = "ui_track_" + track;
		data.details = "ui_track_" + track + "_details";
		return true;
	}

	/// <summary>
	/// Levels outside 1 to 5, level 0 among them, have 0 tracks; extra has 6.
	/// </summary>
	public int GetTrackDataCount( int level ) {
		if( level < LEVEL_EASY || level > LEVEL_EXTRA ) {
			return 0;
		}
		return _trackScenes[level].Length;
	}

	/// <summary>
	/// Puts a new list in the caller's variable. An id outside the table returns false and leaves
	/// the list as it was.
	/// </summary>
	public bool GetChallengeTracks( int id, ref List<string> list ) {
		if( id < 0 || id >= _challenges.Length ) {
			return false;
		}
		list = new List<string>( _challenges[id] );
		return true;
	}

	/// <summary>
	/// There is no range check here, so an id outside the tables throws IndexOutOfRangeException.
	/// </summary>
	public _CarData GetCarData( int id ) { return _cars[id]; }
	public _PaintData GetCarPaint( int car, int paint ) { return _paints[car][paint]; }

	public void SetRaceStatus( RACE_STATUS status ) { _raceStatus = status; }
	public void SetRaceStatus( int status ) { _raceStatus = (RACE_STATUS)status; }
	public bool RaceIsStarted() { return _raceStatus == RACE_STATUS.STARTED; }
	public bool RaceIsFailed() { return _raceStatus == RACE_STATUS.FAILED; }
	public bool RaceIsTimeOut() { return _raceStatus == RACE_STATUS.TIMEOUT; }
	public bool RaceIsFinished() { return _raceStatus == RACE_STATUS.FINISHED; }

	/// <summary>
	/// Any value but Complete (1) counts as active.
	/// </summary>
	public bool IsTutorActive() { return _tutorStatus != (int)_TutorStat.Complete; }
	public int GetTutorID() { return _tutorID; }
	public void SetTutorID( int id ) { _tutorID = id; }
	public void GoNextTutor() { _tutorID++; }
	public void SetTutorStatus( int status ) { _tutorStatus = status; }
	public int GetTutorExID() { return _tutorExID; }
	/// <summary>
	/// ORs the bit in, so shown tutorials add up; ResetTutorExID clears them all.
	/// </summary>
	public void SetTutorExID( int bit ) { _tutorExID |= bit; }
	public void ResetTutorExID() { _tutorExID = 0; }

	public _Config GetConfig() { return _config; }
	/// <summary>
	/// For controller values 0 to 3, exactly one of these four is true; for any other value, none
	/// is.
	/// </summary>
	public bool UseAcceleRotate() { return _config.controller == (int)_Controller.AcceleRotate; }
	public bool UseAcceleStatic() { return _config.controller == (int)_Controller.AcceleStatic; }
	public bool UseSliderPad() { return _config.controller == (int)_Controller.SliderPadSlide; }
	public bool UseVirtualPad() { return _config.controller == (int)_Controller.VirtualPad; }

	/// <summary>
	/// The same platform test that Player.Tap uses to choose touches over mouse messages.
	/// </summary>
	public bool IsRunningMobile() {
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	public void PlayTouched( float x, float y ) {
		// The sound plays at (x, y, 0).
		AudioManager.Instance.PlayClip( "Audios/SFX/UI/01_touched", new Vector3( x, y, 0f ) );
	}

	// Kept for the menu that shows what the last championship unlocked.
	public void SetUnlockData( string text ) { _unlockData = text; }

	public void SetTotalRank( int rank ) { _totalRank = rank; }
	public int GetRank() { return _totalRank; }
	public bool IsChampNewGame() { return _champNewGame; }
	public void SetChampNewGame( bool newGame ) { _champNewGame = newGame; }
}

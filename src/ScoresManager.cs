/*
 * Keeps a score record for each mode, level and track in a grid of stages, built on the first
 * Instance() call from scores.txt under persistentDataPath. Each record is one line whose key
 * holds mode, level and track and whose value holds seven comma-separated fields. Load and Save
 * walk the same mode-by-level grid with the same key, so whatever Save writes, the next load reads
 * back. Stage sizes come from TheGame's track counts, so loading reaches TheGame.Instance.
 * GameSaveData reads and writes single-mode status through GetScore and SetStatus, and its Save
 * calls this Save.
 */
using UnityEngine;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Per-track results of every mode and level, on the track-status scale of TheGame, saved under
/// persistentDataPath and loaded on first use.
/// </summary>
public class ScoresManager {

	/// <summary>
	/// These share one int scale with TheGame._TrackStatus: Locked 0, OpenNewbie 1, Completed 2 and
	/// OpenNotDone 3, then the ranks from 4 (pending) to 7 (gold).
	/// </summary>
	public const int STAGESCORE_STATUS_LOCKED = 0;
	public const int STAGESCORE_STATUS_COMPLETED = 2;
	public const int STAGESCORE_RANK_PENDING = 4;
	public const int STAGESCORE_RANK_BRONZE = 5;
	public const int STAGESCORE_RANK_SILVER = 6;
	public const int STAGESCORE_RANK_GOLD = 7;

	private const string SCORES_FILE = "scores.txt";

	/// <summary>
	/// A struct, so GetScore hands back a copy; changing that copy leaves the stored record as it
	/// was.
	/// </summary>
	public struct _score {
		public int _status, _carID, _coins;
		public float _time1, _time2, _time3, _timeTotal;
	}

	public class _stage {
		public _score[] scores;
	}

	/// <summary>
	/// After load, these are the single-mode stage objects from the grid themselves, so a change
	/// made through either shows in both.
	/// </summary>
	public _stage SingleEasy, SingleNormal, SingleHard, SingleSuper, SingleExtra;

	// One stage a mode and level, sized by the level's track count.
	private _stage[,] _stages = new _stage[(int)TheGame._Mode.Chall + 1, TheGame.LEVEL_EXTRA + 1];

	private static ScoresManager _instance = null;

	public static ScoresManager Instance() {
		if( _instance == null ) {
			_instance = new ScoresManager();
			_instance._load();
		}
		return _instance;
	}

	static string _path() {
		return Path.Combine( Application.persistentDataPath, SCORES_FILE );
	}

	/// <summary>
	/// Mode 2, level 1, track 3 gives "score_2_1_3".
	/// </summary>
	static string _key( int mode, int level, int track ) {
		return "score_" + mode + "_" + level + "_" + track;
	}

	/// <summary>
	/// A track missing from the file is new: the first track of each level is open, the rest locked.
	/// </summary>
	void _load() {
		string text;
		Helpers.LoadFromFile( _path(), out text, false );

		// Four modes by six levels gives 24 stages. Level 0 and the None mode get stages too, and
		// level 0 has zero tracks, so its arrays are empty.
		for( int mode = 0; mode < _stages.GetLength( 0 ); mode++ ) {
			for( int level = 0; level < _stages.GetLength( 1 ); level++ ) {
				_stage stage = new _stage();
				stage.scores = new _score[TheGame.Instance.GetTrackDataCount( level )];
				for( int track = 0; track < stage.scores.Length; track++ ) {
					// An empty value marks a track that the file does not hold.
					string value = Helpers.LoadValue( text, _key( mode, level, track ), "scores" );
					if( value.Length == 0 ) {
						// In every mode and level, a new track 0 becomes OpenNewbie (1) and the
						// rest get 0.
						stage.scores[track]._status = ( track == 0 ) ? (int)TheGame._TrackStatus.OpenNewbie : STAGESCORE_STATUS_LOCKED;
						continue;
					}
					// The field order is status, car, coins, three times and total, the same order
					// Save writes. Times use the invariant culture, so the decimal point is always
					// a dot.
					string[] v = value.Split( ',' );
					stage.scores[track]._status = int.Parse( v[0] );
					stage.scores[track]._carID = int.Parse( v[1] );
					stage.scores[track]._coins = int.Parse( v[2] );
					stage.scores[track]._time1 = float.Parse( v[3], CultureInfo.InvariantCulture );
					stage.scores[track]._time2 = float.Parse( v[4], CultureInfo.InvariantCulture );
					stage.scores[track]._time3 = float.Parse( v[5], CultureInfo.InvariantCulture );
					stage.scores[track]._timeTotal = float.Parse( v[6], CultureInfo.InvariantCulture );
				}
				_stages[mode, level] = stage;
			}
		}

		SingleEasy = _stages[TheGame.MODE_SINGLE, TheGame.LEVEL_EASY];
		SingleNormal = _stages[TheGame.MODE_SINGLE, TheGame.LEVEL_NORMAL];
		SingleHard = _stages[TheGame.MODE_SINGLE, TheGame.LEVEL_HARD];
		SingleSuper = _stages[TheGame.MODE_SINGLE, TheGame.LEVEL_SUPER];
		SingleExtra = _stages[TheGame.MODE_SINGLE, TheGame.LEVEL_EXTRA];
	}

	public void Save() {
		StringBuilder text = new StringBuilder( "[scores]\n" );
		for( int mode = 0; mode < _stages.GetLength( 0 ); mode++ ) {
			for( int level = 0; level < _stages.GetLength( 1 ); level++ ) {
				// Relies on _load having filled every cell of the grid.
				_score[] scores = _stages[mode, level].scores;
				for( int track = 0; track < scores.Length; track++ ) {
					_score s = scores[track];
					// For example, an untouched first easy single track writes
					// "score_2_1_0=1,0,0,0,0,0,0".
					text.Append( string.Format( CultureInfo.InvariantCulture, "{0}={1},{2},{3},{4},{5},{6},{7}\n",
						_key( mode, level, track ), s._status, s._carID, s._coins, s._time1, s._time2, s._time3, s._timeTotal ) );
				}
			}
		}
		File.WriteAllText( _path(), text.ToString() );
	}

	public _score GetScore( int mode, int level, int track ) {
		return _stages[mode, level].scores[track];
	}

	public void SetStatus( int mode, int level, int track, int status ) {
		// Writes into the array element itself, so the change stays; a record from GetScore would
		// be only a copy.
		_stages[mode, level].scores[track]._status = status;
	}
}

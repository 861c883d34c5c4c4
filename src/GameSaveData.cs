using UnityEngine;
using System;
using System.IO;
using System.Text;

/// <summary>
/// The player's progress: championship level, track, rank and bonus, car status and unlocks, saved
/// under persistentDataPath and loaded on first use. Track status is kept by ScoresManager.
/// </summary>
public class GameSaveData {

	private const string SAVE_FILE = "gamesave.txt";

	// The first cars of a new save are Newbie, the rest Locked.
	private const int NEWBIE_CARS = 2;

	private int _champLevel = TheGame.LEVEL_EASY;
	private int _champTrack;
	private int _champRank;
	private int _champDriftBonus;
	private int _unlocks;
	private int[] _carStatus = new int[Enum.GetNames( typeof(TheGame._CarList) ).Length];

	private static GameSaveData _instance = null;

	public static GameSaveData Instance() {
		if( _instance == null ) {
			_instance = new GameSaveData();
			_instance._load();
		}
		return _instance;
	}

	static string _path() {
		return Path.Combine( Application.persistentDataPath, SAVE_FILE );
	}

	void _load() {
		string text;
		if( Helpers.LoadFromFile( _path(), out text, false ) && text.Length > 0 ) {
			_champLevel = int.Parse( Helpers.LoadValue( text, "champLevel", "progress" ) );
			_champTrack = int.Parse( Helpers.LoadValue( text, "champTrack", "progress" ) );
			_champRank = int.Parse( Helpers.LoadValue( text, "champRank", "progress" ) );
			_champDriftBonus = int.Parse( Helpers.LoadValue( text, "champDriftBonus", "progress" ) );
			_unlocks = int.Parse( Helpers.LoadValue( text, "unlocks", "progress" ) );
			for( int i = 0; i < _carStatus.Length; i++ ) {
				_carStatus[i] = int.Parse( Helpers.LoadValue( text, "car" + i, "progress" ) );
			}
		} else {
			for( int i = 0; i < _carStatus.Length; i++ ) {
				_carStatus[i] = ( i < NEWBIE_CARS ) ? (int)TheGame._CarStatus.Newbie : (int)TheGame._CarStatus.Locked;
			}
		}
	}

	/// <summary>
	/// Saves the scores too, which hold the track status.
	/// </summary>
	public void Save() {
		StringBuilder text = new StringBuilder( "[progress]\n" );
		text.Append( "champLevel=" + _champLevel + "\n" );
		text.Append( "champTrack=" + _champTrack + "\n" );
		text.Append( "champRank=" + _champRank + "\n" );
		text.Append( "champDriftBonus=" + _champDriftBonus + "\n" );
		text.Append( "unlocks=" + _unlocks + "\n" );
		for( int i = 0; i < _carStatus.Length; i++ ) {
			text.Append( "car" + i + "=" + _carStatus[i] + "\n" );
		}
		File.WriteAllText( _path(), text.ToString() );

		ScoresManager.Instance().Save();
	}

	public int GetChampLevel() { return _champLevel; }
	public int GetChampTrack() { return _champTrack; }
	public void SetChampRank( int rank ) { _champRank = rank; }
	public void SetChampDriftBonus( int bonus ) { _champDriftBonus = bonus; }
	public int GetUnlocks() { return _unlocks; }
	public int GetCarStatus( int car ) { return _carStatus[car]; }
	public void SetCarStatus( int car, int status ) { _carStatus[car] = status; }

	/// <summary>
	/// The single-mode status of the track at the game's current level.
	/// </summary>
	public int GetTrackStatus( int track ) {
		return ScoresManager.Instance().GetScore( TheGame.MODE_SINGLE, TheGame.Instance.GetLevel(), track )._status;
	}

	public void SetTrackStatus( int track, int status ) {
		ScoresManager.Instance().SetStatus( TheGame.MODE_SINGLE, TheGame.Instance.GetLevel(), track, status );
	}
}

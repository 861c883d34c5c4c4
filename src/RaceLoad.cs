/*
 * Sends the game to the scene for the chosen race and then removes itself. Start reads the mode,
 * the level (the championship level in Champ mode) and the track ID from TheGame. The first Update
 * picks a scene name, either from track data or from the challenge's track list, and falls back to
 * "Title" in any invalid case. It then sets stateEnd, so the next Update destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaceLoad : MonoBehaviour {
	
	//
	// private members
	//
	private int gameMode;
	private int gameLevel;
	private int trackID;
	private bool stateEnd;
	
	void Start () {
		
		gameMode = TheGame.Instance.GetMode();
		
		if( gameMode == (int)TheGame._Mode.Champ ) {
			gameLevel = TheGame.Instance.GetChampLevel();
		} else {
			gameLevel = TheGame.Instance.GetLevel();
		}
		
		trackID = TheGame.Instance.GetTrackID();
		
		stateEnd = false;
	}
	
	void Update () {
		
		if( stateEnd == false ) {
			// A negative track ID means no track was chosen. This is checked before any lookup, so
			// such an ID never indexes the track data or the challenge list.
			if( trackID < 0 ) {
				Debug.LogError("RaceLoad : Track-ID invalid...");
				
				StateManager.Instance.Goto("Title","loading");
				stateEnd = true;
				return;
			}
			
			if( gameMode == (int)TheGame._Mode.Champ ) {
				TheGame._TrackData tData = new TheGame._TrackData();
				TheGame.Instance.GetTrackData(gameLevel, trackID, ref tData);
				
				StateManager.Instance.Goto(tData.scene,"");
				stateEnd = true;
			} else if( gameMode == (int)TheGame._Mode.Single ) {
				TheGame._TrackData tData = new TheGame._TrackData();
				TheGame.Instance.GetTrackData(gameLevel, trackID, ref tData);
				
				StateManager.Instance.Goto(tData.scene,"");
				stateEnd = true;
			} else if( gameMode == (int)TheGame._Mode.Chall ) {
				int challID = TheGame.Instance.GetChallengeID();
				List<string> trackList = new List<string>();
				if( TheGame.Instance.GetChallengeTracks(challID, ref trackList) == true ) {
					// trackID is used as an index into the challenge's list. For example, with
					// three tracks only IDs 0 to 2 load a scene.
					if( trackID < trackList.Count ) {
						StateManager.Instance.Goto(trackList[trackID],"");
					} else {
						Debug.Log("RaceLoad : Challenge track not available...");
						StateManager.Instance.Goto("Title","loading");
					}
				} else {
					Debug.Log("RaceLoad : Challenge data not yet ready...");
					StateManager.Instance.Goto("Title","loading");	
				}
				stateEnd = true;	
			} else {
				Debug.LogError("RaceLoad : something wrong here, Game-Mode invalid...");
				
				StateManager.Instance.Goto("Title","loading");
				stateEnd = true;
				return;
			}
		} else {
			Object.DestroyObject(gameObject);
		}
	}
}

/*
 * Shows one track at a time for the current difficulty level and lets the player step through
 * tracks, cycle levels, and leave for car selection or go back to game selection. gameLevel,
 * trackID, trackCount and isMin/isMax are shared state. Every change reruns _updateCurrTrackInfo,
 * _refreshArrowsColor, _refreshTrackDetails and _refreshTrackIcon in that order, because each
 * reads what an earlier one set: trackStatus and trackClearCarID feed the arrows and rank icon,
 * and mirrorTrack feeds the layout flip. Leaving is deferred: a tap sets stateEnd and smallDelay,
 * and Update switches state when the delay runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TrackSelection : MonoBehaviour {

	public TextAsset		settingText;
	
	public GameObject		trackLayout,
							trackDetails,
							iconLocked,
							newPostNote,
							iconRanking,
							labelMirror;
	public ButtonBasic		arrowLeft,
							arrowRight,
							buttonBack,
							buttonNext,
							buttonLevel;
	public TextMesh			textGameMode,
							textButtonLevel,
							textRankCar,
							textButtonNext,
							textBestTimes,
							textClass,
							textPoints;
	public List<GameObject>	tutorIndexList;
	
	private GameObject		tutorEx;
	private GameObject 		tutorIndexCurr,
							tutorIndicator;
	
	
	
	private Vector3 		inputPos;
	
	/// <summary>
	/// trackStatus holds the shown track's status or rank from ScoresManager and is compared
	/// against its STAGESCORE constants. It is set only in single-player mode and reset to 0 on
	/// start and on a level change.
	/// </summary>
	private int				gameLevel,
							trackID,
							trackCount,
							trackStatus,
							trackClearCarID;
							
	/// <summary>
	/// True only while the tutorial is at its track step and an index marker was found; then only
	/// Next responds.
	/// </summary>
	private bool			tutorActive;
	
	private bool			stateEnd,
							isMin,
							isMax;
							
	private bool			mirrorTrack;
							
	private float			smallDelay;
	
	
	/// <summary>
	/// Puts the bronze, silver or gold emblem material on every slot of the rank icon, using bronze
	/// for any rank other than silver or gold. It then shows the title of the car that cleared the
	/// track.
	/// </summary>
	void _changeRankIconMaterial( int rankLevel ) {
		if( iconRanking.renderer ) {
			string materialStr = "Materials/UI/ui_champicon_bronze";
			if( rankLevel == ScoresManager.STAGESCORE_RANK_SILVER ) {
				materialStr = "Materials/UI/ui_champicon_silver";
			} else if( rankLevel == ScoresManager.STAGESCORE_RANK_GOLD ) {
				materialStr = "Materials/UI/ui_champicon_gold";
			}
			

			Material imgMaterial = (Material)Resources.Load( materialStr );			
			// A fresh array the size of the renderer's materials is filled and assigned whole, so
			// every slot shows the emblem.
			Material[] imgMaterials = new Material[iconRanking.renderer.materials.Length];
			
			for( int j=0; j<iconRanking.renderer.materials.Length; j++ ) {
				imgMaterials[j] = imgMaterial;
			}						
			iconRanking.renderer.materials = imgMaterials;
		}
		
		TheGame._CarData carInf = TheGame.Instance.GetCarData( trackClearCarID );
		textRankCar.text = carInf.title;
	}
	
	/// <summary>
	/// Enables each arrow unless isMin or isMax holds. It then redraws the status widgets from
	/// trackStatus: the new-track note, the rank icon, the lock icon and the Next button.
	/// </summary>
	void _refreshArrowsColor() {
		if( arrowLeft && arrowRight ) {
			if( isMin ) {
				arrowLeft.SetEnable( false );
			} else {
				arrowLeft.SetEnable( true );
			}
			if( isMax ) {
				arrowRight.SetEnable( false );
			} else {
				arrowRight.SetEnable( true );
			}

			if( newPostNote ) {
				newPostNote.SetActive( false );
			}
			if( iconRanking ) {
				iconRanking.SetActive( false );
			}

			if( iconLocked ) {
				textRankCar.text = string.Empty;
				
				// Any status above LOCKED unlocks Next. COMPLETED shows the note, and a status
				// above RANK_PENDING shows the rank icon with its matching material.
				if( trackStatus > ScoresManager.STAGESCORE_STATUS_LOCKED ) {
					if( trackStatus == ScoresManager.STAGESCORE_STATUS_COMPLETED ) {
						if( newPostNote ) {
							newPostNote.SetActive( true );
						}
					} else if( trackStatus > ScoresManager.STAGESCORE_RANK_PENDING ) {
						iconRanking.SetActive( true );
						
						if( trackStatus == ScoresManager.STAGESCORE_RANK_BRONZE ) {
							_changeRankIconMaterial( ScoresManager.STAGESCORE_RANK_BRONZE );
						} else if( trackStatus == ScoresManager.STAGESCORE_RANK_SILVER ) {
							_changeRankIconMaterial( ScoresManager.STAGESCORE_RANK_SILVER );
						} else if( trackStatus == ScoresManager.STAGESCORE_RANK_GOLD ) {
							_changeRankIconMaterial( ScoresManager.STAGESCORE_RANK_GOLD );
						}
					}
				
					iconLocked.SetActive( false );
					
					buttonNext.SetEnable( true );
					textButtonNext.text = "CAR SELECT";
					Color c = textButtonNext.color;
					c.a = 1f;
					textButtonNext.color = c;
				} else {
					iconLocked.SetActive( true );
					
					// A locked track disables Next and dims its label to 30% alpha.
					buttonNext.SetEnable( false );
					textButtonNext.text = "LOCKED";
					Color c = textButtonNext.color;
					c.a = 0.3f;
					textButtonNext.color = c;
				}
			}
		}
	}
	
	/// <summary>
	/// Loads the layout material named by the track data's icon and, when it exists, applies it to
	/// every slot. It then flips the layout vertically to match mirrorTrack.
	/// </summary>
	void _refreshTrackIcon() {
		if( trackLayout ) {
			if( trackLayout.renderer ) {
				TheGame._TrackData trackSetting = new TheGame._TrackData();
				TheGame.Instance.GetTrackData( gameLevel, trackID, ref trackSetting );				
				string materialStr = "Materials/UI/" + trackSetting.icon;
				Material imgMaterial = (Material)Resources.Load( materialStr );
				
				if( imgMaterial ) {
					Material[] imgMaterials = new Material[trackLayout.renderer.materials.Length];
					
					for( int j=0; j<trackLayout.renderer.materials.Length; j++ ) {
						imgMaterials[j] = imgMaterial;
					}						
					trackLayout.renderer.materials = imgMaterials;
				}
			}

			// Change Track Image for Switching
			Vector3 scale = trackLayout.transform.localScale;
			if( mirrorTrack ) {
				// Only the sign changes, so repeated calls stay stable: y 1 becomes -1 for a
				// mirrored track and stays -1 on later calls, while a normal track turns -1 back
				// to 1.
				if( scale.y > 0 ) scale.y *= -1;
			} else {
				if( scale.y < 0 ) scale.y *= -1;
			}
			trackLayout.transform.localScale = scale;
		}
	}
	
	void _refreshTrackDetails() {
		if( trackDetails && trackDetails.renderer ) {
			TheGame._TrackData trackSetting = new TheGame._TrackData();
			TheGame.Instance.GetTrackData( gameLevel, trackID, ref trackSetting );
			
			// A scene name ending in _m marks a mirrored track. mirrorTrack is updated only while
			// trackDetails has a renderer, and _refreshTrackIcon reads it afterwards.
			mirrorTrack = false;
			if( trackSetting.scene.EndsWith( "_m" ) ) {
				mirrorTrack = true;
			}
			
			string materialStr = "Materials/UI/" + trackSetting.details;
			Material imgMaterial = (Material)Resources.Load( materialStr );
			
			if( imgMaterial ) {
				Material[] imgMaterials = new Material[trackDetails.renderer.materials.Length];
				
				for( int j=0; j<trackDetails.renderer.materials.Length; j++ ) {
					imgMaterials[j] = imgMaterial;
				}						
				trackDetails.renderer.materials = imgMaterials;
			}
		}
		
		if( mirrorTrack ) {
			labelMirror.SetActive( true );
		} else {
			labelMirror.SetActive( false );
		}
	}
	
	void _enableButtons() {
		// for tutorial
		if( tutorActive ) {
			buttonNext.allowInputs = true;
		} else {
			arrowLeft.allowInputs = true;
			arrowRight.allowInputs = true;							
			buttonBack.allowInputs = true;
			buttonNext.allowInputs = true;
			buttonLevel.allowInputs = true;
		}
	}
	void _disableButtons() {
		arrowLeft.allowInputs = false;
		arrowRight.allowInputs = false;
		buttonBack.allowInputs = false;
		buttonNext.allowInputs = false;
		buttonLevel.allowInputs = false;
	}
	
	/// <summary>
	/// In single-player mode, picks the score stage for gameLevel, using easy for any unlisted
	/// level. It copies the track's status and clearing car, then fills the class, points and time
	/// texts.
	/// </summary>
	void _updateCurrTrackInfo() {
		if( TheGame.Instance.GetMode() == TheGame.MODE_SINGLE ) {
			ScoresManager._stage curStage;
			if( gameLevel == TheGame.LEVEL_NORMAL ) {
				curStage = ScoresManager.Instance().SingleNormal;
			} else if( gameLevel == TheGame.LEVEL_HARD ) {
				curStage = ScoresManager.Instance().SingleHard;
			} else if( gameLevel == TheGame.LEVEL_SUPER ) {
				curStage = ScoresManager.Instance().SingleSuper;
			} else if( gameLevel == TheGame.LEVEL_EXTRA ) {
				curStage = ScoresManager.Instance().SingleExtra;
			} else {
				curStage = ScoresManager.Instance().SingleEasy;
			}
			
			trackStatus = curStage.scores[trackID]._status;
			trackClearCarID = curStage.scores[trackID]._carID;
			
			TheGame._TrackData track = new TheGame._TrackData();
			if( TheGame.Instance.GetTrackData(gameLevel, trackID, ref track) ) {
				// normal_ gives class 2, hard_ and super_ both give class 3, and any other scene
				// gives class 1.
				if( track.scene.Contains("normal_") ) {
					textClass.text = "CLASS 2";
				} else if( track.scene.Contains("hard_") ) {
					textClass.text = "CLASS 3";
				} else if( track.scene.Contains("super_") ) {
					textClass.text = "CLASS 3";
				} else {
					textClass.text = "CLASS 1";
				}
				
				ScoresManager._score score = curStage.scores[trackID];
				textPoints.text = "Track RP : " + score._coins.ToString();
			}

			if( textBestTimes ) {
				textBestTimes.text = string.Empty;
				
				ScoresManager._score score = curStage.scores[trackID];
				
				// The best lap is the smallest of the three stored times.
				float bestTime = score._time1;
				if( score._time2 < bestTime ) bestTime = score._time2;
				if( score._time3 < bestTime ) bestTime = score._time3;

				TimeSpan t = TimeSpan.FromMilliseconds( bestTime * 1000.0f );
				TimeSpan u = TimeSpan.FromMilliseconds( score._timeTotal * 1000.0f );

				// A total above 10 seconds counts as a recorded run and prints mm:ss:cc.
				// Milliseconds/10 gives hundredths, so a best of 65.43 s reads 01:05:43. Otherwise
				// dashes are shown.
				if( u.TotalSeconds > 10.0f ) {
					textBestTimes.text += string.Format( "{0:00}:", t.Minutes );
					textBestTimes.text += string.Format( "{0:00}:", t.Seconds );
					textBestTimes.text += string.Format( "{0:00}", t.Milliseconds / 10 );
					
					textBestTimes.text += "\n\n";
					
					textBestTimes.text += string.Format( "{0:00}:", u.Minutes );
					textBestTimes.text += string.Format( "{0:00}:", u.Seconds );
					textBestTimes.text += string.Format( "{0:00}", u.Milliseconds / 10 );
				} else {
					textBestTimes.text += "--:--:--";
					textBestTimes.text += "\n\n";
					textBestTimes.text += "--:--:--";
				}
			}
		}
	}
	
	void TrackLeftButton_Tap( Component sender ) {
		// for tutorial
		if( tutorActive ) return;
		
		// Steps back one track. Reaching 0 clamps there and sets isMin, and isMax is cleared
		// because a step left was taken.
		trackID --;
		
		// check limit
		isMax 				= false;
		int minID = 0;
		if( trackID <= minID ) {
			if( !isMin ) isMin = true;
			trackID = minID;
		}
		
		// update image
		_updateCurrTrackInfo();
		_refreshArrowsColor();
		_refreshTrackDetails();
		_refreshTrackIcon();
	}
	void TrackRightButton_Tap( Component sender ) {
		// for tutorial
		if( tutorActive ) return;
		
		trackID ++;
		
		// check limit
		isMin 				= false;
		// Clamps at the last index: with trackCount 5, moving from 3 to 4 sets isMax, and further
		// taps stay at 4.
		if( trackID >= (trackCount-1) ) {
			if( !isMax ) isMax = true;
			trackID = trackCount-1;
		}
		
		// update image
		_updateCurrTrackInfo();
		_refreshArrowsColor();
		_refreshTrackDetails();
		_refreshTrackIcon();
	}
	
	void TrackBackButton_Tap( Component sender ) {
		// for tutorial
		if( tutorActive ) return;
		
		// -1 tells Update to return to game selection instead of car selection.
		trackID				= -1;
		stateEnd			= true;
		smallDelay			= 0.5f;
		
		_disableButtons();
	}
	void TrackNextButton_Tap( Component sender ) {
		// for tutorial
		if( tutorActive ) {
			// In the tutorial, Next acts only at the track-select step, and that tap advances the
			// tutorial.
			if( TheGame.Instance.GetTutorID() != TheGame.TUTOR_SELECT_TRACK ) {
				return;
			}
			
			TheGame.Instance.GoNextTutor();
		}
		
		TheGame.Instance.SetTrack( trackID );
		
		stateEnd			= true;
		smallDelay			= 0.5f;
		
		_disableButtons();
	}
	void TrackButtonLevel_Tap( Component sender ) {
		// for tutorial
		if( tutorActive ) return;
		
		// Cycles to the next level number and wraps to EASY past the highest allowed one. With no
		// unlocks the limit is NORMAL. Otherwise the highest unlock flag set decides, and a level
		// with no tracks lowers the limit by one; for example, UNLOCK_EXTRA with an empty EXTRA
		// list wraps after SUPER.
		int levelCheck = gameLevel + 1;
		
		// next level check
		int unlockCheck = GameSaveData.Instance().GetUnlocks();
		if( unlockCheck == 0 ) {
			if( levelCheck > TheGame.LEVEL_NORMAL ) {
				levelCheck = TheGame.LEVEL_EASY;
			}
		} else {
			if( (unlockCheck & TheGame.UNLOCK_EXTRA) > 0 ) {
				if( TheGame.Instance.GetTrackDataCount(TheGame.LEVEL_EXTRA) > 0 ) {
					if( levelCheck > TheGame.LEVEL_EXTRA ) levelCheck = TheGame.LEVEL_EASY;
				} else {
					if( levelCheck > TheGame.LEVEL_SUPER ) levelCheck = TheGame.LEVEL_EASY;
				}
			} else if( (unlockCheck & TheGame.UNLOCK_SUPER) > 0 ) {
				if( TheGame.Instance.GetTrackDataCount(TheGame.LEVEL_SUPER) > 0 ) {
					if( levelCheck > TheGame.LEVEL_SUPER ) levelCheck = TheGame.LEVEL_EASY;
				} else {
					if( levelCheck > TheGame.LEVEL_HARD ) levelCheck = TheGame.LEVEL_EASY;
				}
			} else if( (unlockCheck & TheGame.UNLOCK_HARD) > 0 ) {
				if( TheGame.Instance.GetTrackDataCount(TheGame.LEVEL_HARD) > 0 ) {
					if( levelCheck > TheGame.LEVEL_HARD ) levelCheck = TheGame.LEVEL_EASY;
				} else {
					if( levelCheck > TheGame.LEVEL_NORMAL ) levelCheck = TheGame.LEVEL_EASY;
				}
			}
		}
		
		gameLevel 			= levelCheck;
		TheGame.Instance.SetLevel( gameLevel );
		
		switch( gameLevel ) {
			case TheGame.LEVEL_EASY:
				textButtonLevel.text = "EASY";
				break;
			case TheGame.LEVEL_NORMAL:
				textButtonLevel.text = "NORMAL";
				break;
			case TheGame.LEVEL_HARD:
				textButtonLevel.text = "HARD";
				break;
			case TheGame.LEVEL_SUPER:
				textButtonLevel.text = "SUPER";
				break;
			case TheGame.LEVEL_EXTRA:
				textButtonLevel.text = "EXTRA";
				break;
		}
		
		// A level change always starts at the first track. trackStatus is reset because it is
		// refreshed only in single-player mode.
		trackID				= 0;
		isMin 				= true;
		isMax 				= false;
		
		trackCount 			= TheGame.Instance.GetTrackDataCount( gameLevel );
		trackStatus			= 0;
		
		_updateCurrTrackInfo();
		_refreshArrowsColor();
		_refreshTrackDetails();
		_refreshTrackIcon();
	}
	
	void OnTutorExEnded( Component sender ) {
		_checkTutorial();
		_enableButtons();
	}
	
	/// <summary>
	/// If bit 2 of the tutorial-ex ID is clear, the track-select overlay has not run yet. It is
	/// shown (the prefab is created once), 2 is recorded, and the buttons stay disabled until
	/// OnTutorExEnded. Otherwise the tutorial check and button enabling happen at once.
	/// </summary>
	void _showTutorEx() {
		_disableButtons();
		
		int tutorExID = TheGame.Instance.GetTutorExID();
		if( ( tutorExID & 2 ) == 0 ) {
			if( null == tutorEx ) {
				tutorEx = (GameObject)Instantiate( Resources.Load( "Prefabs/UI/TutorialExOverlay" ) );
			}
			
			TutorialExOverlay tutExOverlay = tutorEx.GetComponent<TutorialExOverlay>();
			if( tutExOverlay ) {
				tutExOverlay.Show( TutorialEnums.TTEx.E01_ShowTrackSelect );
				TheGame.Instance.SetTutorExID( 2 );
				
				HudEventsManager.Instance.AddListener( this, "OnTutorExEnded" );	
			}
		} else {
			_checkTutorial();
			_enableButtons();
		}
	}
	
	void _checkTutorial() {
		tutorActive = false;
		
		if( TheGame.Instance.IsTutorActive() ) {
			if( TheGame.Instance.GetTutorID() == TheGame.TUTOR_SELECT_TRACK ) {
				// At the track-select step, keeps the B03_GoTutorTrack marker as the current one
				// and hides all others.
				foreach( GameObject indexObj in tutorIndexList ) {
					if( indexObj.name == "B03_GoTutorTrack" ) {
						tutorIndexCurr = indexObj;
					} else {
						indexObj.SetActive( false );
					}
				}
			}

			if( tutorIndexCurr ) {
				tutorIndexCurr.SetActive( true );
				
				// add indicator
				GameObject indicatorObj = (GameObject)Instantiate( Resources.Load( "Prefabs/UI/TutorialIndicator" ) );
				// The new tutorial indicator is parented to the marker with zero local offset and
				// rotation.
				tutorIndicator = indicatorObj;
				tutorIndicator.transform.parent = tutorIndexCurr.transform;
				tutorIndicator.transform.localPosition = Vector3.zero;
				tutorIndicator.transform.localRotation = Quaternion.identity;

				// set tutorial Active
				tutorActive = true;
			}
		} else {
			foreach( GameObject indexObj in tutorIndexList ) {
				indexObj.SetActive( false );
			}
		}
	}
	
	void Start () {
		gameLevel					= TheGame.Instance.GetLevel();
		trackCount 					= TheGame.Instance.GetTrackDataCount( gameLevel );
		
		stateEnd					= false;
		trackStatus					= 0;
		
		int minID 					= 0;
		
		// Restores the stored track and clamps it into 0..trackCount-1: a stored 7 with 5 tracks
		// becomes 4, with isMax set.
		trackID = TheGame.Instance.GetTrackID();
		if( trackID < minID ) trackID = minID;
		if( trackID >= trackCount ) trackID = trackCount - 1;
		
		isMin 						= ( trackID <= minID );
		isMax 						= ( trackID >= (trackCount-1) );
		
		_updateCurrTrackInfo();
		_refreshArrowsColor();
		_refreshTrackDetails();
		_refreshTrackIcon();
		
		switch( gameLevel ) {
			case TheGame.LEVEL_EASY:
				textButtonLevel.text = "EASY";
				break;
			case TheGame.LEVEL_NORMAL:
				textButtonLevel.text = "NORMAL";
				break;
			case TheGame.LEVEL_HARD:
				textButtonLevel.text = "HARD";
				break;
			case TheGame.LEVEL_SUPER:
				textButtonLevel.text = "SUPER";
				break;
			case TheGame.LEVEL_EXTRA:
				textButtonLevel.text = "EXTRA";
				break;
		}
		
		// Coming from game or car selection skips the fade and enables the buttons immediately;
		// otherwise they wait for OnLoadingOutEnded. _showTutorEx below disables them again until
		// its tutorial check is done.
		if( StateManager.Instance.GetPrevState() == "GameSelection" 
			|| StateManager.Instance.GetPrevState() == "CarSelection" ) {
			
			// forced to overlay with LevelChoose
			LoadingFader.Instance.HideAll();
			_enableButtons();
		} else {
			LoadingFader.Instance.StartFadeOut();
			HudEventsManager.Instance.AddListener( this, "OnLoadingOutEnded" );
		}
		
		foreach( GameObject indexObj in tutorIndexList ) {
			indexObj.SetActive(false);
		}
		
		_showTutorEx();
		
		AudioManager.Instance.PlayTitle("Menu");
		
		// The tap handlers are registered with HudEventsManager by their method names.
		HudEventsManager.Instance.AddListener( this, "TrackLeftButton_Tap" );
		HudEventsManager.Instance.AddListener( this, "TrackRightButton_Tap" );
		HudEventsManager.Instance.AddListener( this, "TrackBackButton_Tap" );
		HudEventsManager.Instance.AddListener( this, "TrackNextButton_Tap" );
		HudEventsManager.Instance.AddListener( this, "TrackButtonLevel_Tap" );
	}
	
	void Update () {
		if( stateEnd ) {
			smallDelay -= Time.deltaTime;
			if( smallDelay < 0 ) {
				// Runs once the delay ends. A valid trackID proceeds to car selection, while -1
				// clears the track and returns; the component then destroys itself so the switch
				// happens once.
				if( trackID >= 0 ) {
					StateManager.Instance.Goto("CarSelection", "loading", false);
				} else {
					TheGame.Instance.SetTrack( -1 );
					
					StateManager.Instance.Goto("GameSelection", "loading", false);
				}

				Destroy( this );
			}
			// While leaving, the debug track readout is skipped.
			return;
		}
		
		
		DebugText.Instance.print( "curr. track : " + trackID );
	}
	
	
	void OnLoadingOutEnded( Component sender ) {
		_enableButtons();
	}
}

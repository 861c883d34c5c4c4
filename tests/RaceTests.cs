/*
 * Plays whole races through the game's scenes. Saved config and progress files are written before
 * the game reads them, and Join sets mode, level, track and car on TheGame before loading
 * "RaceLoad". StartRace, FinishAndClose and FailAndLeave then send the race's events, taps and
 * keys. Checks use the loaded level name, printed audio, ads and error lines, and saved files read
 * back after Restart. A scene that is not registered prints "couldn't be loaded" with its name,
 * which shows where the race led.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class RaceTests : GameTest
{
	/// <summary>
	/// Index of the S.I. car in the saved car statuses.
	/// </summary>
	const int SI = (int)TheGame._CarList.SI;

	// The options and tutorial state a player has saved.
	static void SaveConfig(TheGame._Controller controller, TheGame._CameraStyle cam, int tutorStatus, int tutorExID)
	{
		// Written as [config] with key=value lines, the enum values as integers and tutorID always
		// 0.
		File.WriteAllText(DataFile("config.txt"), "[config]\ncontroller=" + (int)controller + "\ncamStyle=" + (int)cam
			+ "\ntutorID=0\ntutorStatus=" + tutorStatus + "\ntutorExID=" + tutorExID + "\n");
	}

	// A championship at its level and track index, the S.I. car still locked.
	static void SaveChamp(int level, int track)
	{
		// The first two cars carry status 3 and the rest 0; the tests expect the S.I. car to read
		// as locked from this.
		File.WriteAllText(DataFile("gamesave.txt"), "[progress]\nchampLevel=" + level + "\nchampTrack=" + track
			+ "\nchampRank=0\nchampDriftBonus=0\nunlocks=0\ncar0=3\ncar1=3\ncar2=0\ncar3=0\ncar4=0\n");
	}

	// What the menus leave chosen, then the race loader.
	static void Join(TheGame._Mode mode, int level, int track, int car = 0)
	{
		TheGame.Instance.SetMode((int)mode);
		TheGame.Instance.SetLevel(level);
		TheGame.Instance.SetTrack(track);
		TheGame.Instance.SetCar(car);
		Player.Load("RaceLoad");
		// 0.1 s lets RaceLoad move on to the race scene.
		Engine.Run(0.1f);
	}

	// Joins and runs through the fade-out and the basic HUD tutorial, if it shows, to the start.
	static void StartRace(TheGame._Mode mode, int level, int track)
	{
		Join(mode, level, track);
		// 0.6 s passes the fade-out before the basic HUD tutorial's end is sent.
		Engine.Run(0.6f);
		Player.Send("OnTutorShowBasicHUDEnded");
	}

	static void FinishAndClose()
	{
		// The closing tap is followed by 0.6 s so the fade reaches the next scene.
		Player.Send("RaceFinishedEvent");
		Player.Send("OnRaceResultBannersEnded");
		Player.Tap("RaceResultButtonClose");
		Engine.Run(0.6f);
	}

	static void FailAndLeave()
	{
		Player.Send("RaceFailedEvent");
		// Race status 2 is set directly, then 3.1 s passes the three-second end delay so the key
		// press is taken.
		Player.Call("TheGame", "SetRaceStatus", "2");
		Engine.Run(3.1f);
		Player.Key();
		Engine.Run(0.6f);
	}

	/// <summary>
	/// Each part must occur after the end of the previous match. In "ab cd", the parts "ab", "cd"
	/// pass while "cd", "ab" fail.
	/// </summary>
	static void InOrder(string text, params string[] parts)
	{
		int at = 0;
		foreach (string part in parts)
		{
			int found = text.IndexOf(part, at);
			Assert.True(found >= 0, "'" + part + "' not after the earlier lines in:\n" + text);
			at = found + part.Length;
		}
	}

	[Fact]
	public void RaceSetupBuildsPaintedCarShadowConfiguredControllerAndCameraAndPlaysRacingMusic()
	{
		SaveConfig(TheGame._Controller.VirtualPad, TheGame._CameraStyle.Horizontal, 0, 0);
		Join(TheGame._Mode.Single, TheGame.LEVEL_EASY, 0);

		// Easy level, track 0 loads "easy_01" with racing01.
		Assert.Equal("easy_01", Application.loadedLevelName);
		Assert.Contains("[audio] play racing01 (loop)", Output());
		GameCar car = Find<GameCar>("GameCar");
		Object paint = Resources.Load("Materials/Cars/paint_car_01");
		// The body and each of the four wheels carry paint_car_01, and the decal instance is
		// parented to the body.
		foreach (GameObject part in new[] { car.carBody, car.carWheelFL, car.carWheelFR, car.carWheelRL, car.carWheelRR })
			Assert.Same(paint, part.renderer.materials[0]);
		Assert.Equal("decal_car_01(Clone)", car.decalPref.name);
		Assert.Same(car.carBody.transform, car.decalPref.transform.parent);
		Assert.Same(car.transform, Find<CarShadow>("CarShadow").car);

		ControllerPanel panel = Find<ControllerPanel>("ControllerPanel");
		Assert.Same(panel, Find<ControllerHUD>("ControllerHUD").controller);
		Assert.Equal("ControllerHUD", panel.transform.parent.name);
		Assert.NotNull(GameObject.Find("PadLeft"));
		Assert.NotNull(GameObject.Find("PadRight"));
		Assert.Same(car, Find<SpeedoMeter>("SpeedoMeter").car);
		Assert.True(Find<Camera>("CarCameraFollow").enabled);
		Assert.False(Find<Camera>("CarCameraFront").enabled);
		Assert.Same(Find<Camera>("CarCameraFollow"), Find<Skydome>("Skydome").cam);
	}

	[Fact]
	public void CarReadySetsTheRankAndTheRaceStartsAfterTheBasicHudTutorialShownOnlyOnce()
	{
		Join(TheGame._Mode.Single, TheGame.LEVEL_EASY, 0);
		Engine.Run(0.6f);
		// Rank 6 is set when the car is ready, and the pad stays off until the tutorial ends.
		Assert.Equal(6, TheGame.Instance.GetRank());
		Assert.False(TheGame.Instance.RaceIsStarted());
		Assert.False(Find<ButtonBasic>("PadAccel").allowInputs);

		Player.Send("OnTutorShowBasicHUDEnded");
		Assert.True(TheGame.Instance.RaceIsStarted());
		Assert.True(Find<ButtonBasic>("PadAccel").allowInputs);

		// The tutorial bit is saved: at the next start the race begins when the fade-out ends.
		Restart();
		Join(TheGame._Mode.Single, TheGame.LEVEL_EASY, 0);
		Engine.Run(0.3f);
		Assert.False(TheGame.Instance.RaceIsStarted());
		Engine.Run(0.3f);
		Assert.True(TheGame.Instance.RaceIsStarted());
	}

	[Fact]
	public void FinishShowsResultsSavesTheTrackCompletedAndClosingFadesToTheModesNextScene()
	{
		StartRace(TheGame._Mode.Single, TheGame.LEVEL_EASY, 0);
		Player.Send("RaceFinishedEvent");
		Player.Send("OnRaceResultBannersEnded");
		Assert.NotNull(GameObject.Find("RaceResultScreen(Clone)"));
		Assert.Equal("RANK 6", Text("RaceResultRank"));
		// Finishing writes the track's line to the scores file.
		Assert.Contains("score_2_1_0=2,", File.ReadAllText(DataFile("scores.txt")));

		Player.Tap("RaceResultButtonClose");
		Assert.Null(GameObject.Find("RaceResultScreen(Clone)"));
		// The close fade loads nothing at 0.4 s and loads by 0.6 s.
		Engine.Run(0.4f);
		Assert.DoesNotContain("GameSelection", Output());
		Engine.Run(0.2f);
		Assert.Contains("Level 'GameSelection' couldn't be loaded", Output());
		Assert.False(TheGame.Instance.IsTutorActive());

		// With the tutorial over, the next race leads back to the track selection.
		Restart();
		StartRace(TheGame._Mode.Single, TheGame.LEVEL_EASY, 0);
		FinishAndClose();
		Assert.Equal("TrackSelection", Application.loadedLevelName);
	}

	[Fact]
	public void FailureTurnsToTheFollowCameraAndLeavesOnAKeyOnlyAfterTheThreeSecondEndDelay()
	{
		// The vertical camera style starts on the front camera.
		SaveConfig(TheGame._Controller.AcceleRotate, TheGame._CameraStyle.Vertical, 0, 1);
		StartRace(TheGame._Mode.Chall, TheGame.LEVEL_EASY, 0);
		Assert.True(Find<Camera>("CarCameraFront").enabled);

		Player.Send("RaceFailedEvent");
		Player.Call("TheGame", "SetRaceStatus", "2");
		// Failure plays the crowd groan and turns to the follow camera.
		Assert.Contains("[audio] play 18_crowdgroans", Output());
		Assert.True(Find<Camera>("CarCameraFollow").enabled);
		Assert.False(Find<Camera>("CarCameraFront").enabled);

		// A key at 2.9 s is ignored; the next one, past the three-second delay, leaves for the
		// challenge start menu and clears the failed flag.
		Engine.Run(2.9f);
		Player.Key();
		Engine.Run(0.6f);
		Assert.DoesNotContain("ChallengeStartMenu", Output());
		Player.Key();
		Engine.Run(0.6f);
		Assert.Contains("Level 'ChallengeStartMenu' couldn't be loaded", Output());
		Assert.False(TheGame.Instance.RaceIsFailed());
	}

	[Fact]
	public void PauseMenuSwitchesCamerasWithTheSkyAndSwapsInAControllerThatTurnsOnAtOnce()
	{
		StartRace(TheGame._Mode.Single, TheGame.LEVEL_EASY, 0);
		Skydome sky = Find<Skydome>("Skydome");
		Camera follow = Find<Camera>("CarCameraFollow");
		Camera front = Find<Camera>("CarCameraFront");
		// Each pause camera switch also points the sky at the enabled camera.
		Player.Send("PauseUseCameraFront");
		Assert.True(front.enabled);
		Assert.False(follow.enabled);
		Assert.Same(front, sky.cam);
		Player.Send("PauseUseCameraFollow");
		Assert.True(follow.enabled);
		Assert.False(front.enabled);
		Assert.Same(follow, sky.cam);

		// After one frame a single ControllerPanel remains, under the HUD, with the slider's input
		// already on and reading the input camera.
		TheGame.Instance.GetConfig().controller = (int)TheGame._Controller.SliderPadSlide;
		Player.Send("PauseChangeControl");
		Engine.Frame();
		Assert.Single(Object.FindObjectsOfType(typeof(ControllerPanel)));
		ControllerPanel panel = Find<ControllerPanel>("ControllerPanel");
		Assert.Same(panel, Find<ControllerHUD>("ControllerHUD").controller);
		Assert.Equal("ControllerHUD", panel.transform.parent.name);
		ButtonBasic slider = Find<ButtonBasic>("PadSlider");
		Assert.True(slider.allowInputs);
		Assert.Same(Find<Camera>("InputCamera"), slider.inputCamera);
	}

	[Fact]
	public void ChampionshipsLastTrackAtLevelThreeUnlocksTheSICarOnlyForRankThreeOrBetter()
	{
		// Championship level 3: track index 5 with rank 4 returns to the start menu, still locked.
		// Index 4 with rank 1 goes on to the next track's info, still locked. Index 5 with rank 3
		// makes the S.I. car Ready.
		Assert.Contains("Level 'ChampionStartMenu'", ChampionshipEnd(5, 4));
		Assert.Equal((int)TheGame._CarStatus.Locked, SavedStatusOfSI());

		Assert.Contains("Level 'ChampionTrackInfo'", ChampionshipEnd(4, 1));
		Assert.Equal((int)TheGame._CarStatus.Locked, SavedStatusOfSI());

		Assert.Contains("Level 'ChampionStartMenu'", ChampionshipEnd(5, 3));
		Assert.Equal((int)TheGame._CarStatus.Ready, SavedStatusOfSI());
	}

	string ChampionshipEnd(int champTrack, int rank)
	{
		// Each round begins from only the saved files, with the saved championship at level 3 and
		// the given track.
		Restart();
		SaveChamp(3, champTrack);
		StartRace(TheGame._Mode.Champ, TheGame.LEVEL_EASY, 0);
		// The saved championship level picks "hard_01", not the easy track passed to Join.
		Assert.Equal("hard_01", Application.loadedLevelName);
		Player.Call("TheGame", "SetTotalRank", rank.ToString());
		FinishAndClose();
		return Output();
	}

	static int SavedStatusOfSI()
	{
		// Restart reloads progress from the saved file, so the status read back is the one
		// written.
		Restart();
		return GameSaveData.Instance().GetCarStatus(SI);
	}

	[Fact]
	public void RacingMusicFollowsTheTrackIndexByLevelAndInChallenges()
	{
		// Under the extra level, track indexes 2, 4 and 5 map to racing01, 02 and 03; the other
		// rows pair a track index with its racing track.
		var cases = new[] {
			(TheGame._Mode.Single, TheGame.LEVEL_NORMAL, 1, "racing01"),
			(TheGame._Mode.Single, TheGame.LEVEL_SUPER, 2, "racing02"),
			(TheGame._Mode.Single, TheGame.LEVEL_EASY, 3, "racing03"),
			(TheGame._Mode.Single, TheGame.LEVEL_EXTRA, 2, "racing01"),
			(TheGame._Mode.Single, TheGame.LEVEL_EXTRA, 4, "racing02"),
			(TheGame._Mode.Single, TheGame.LEVEL_EXTRA, 5, "racing03"),
			(TheGame._Mode.Chall, TheGame.LEVEL_EASY, 1, "racing01"),
			(TheGame._Mode.Chall, TheGame.LEVEL_EASY, 3, "racing02"),
			(TheGame._Mode.Chall, TheGame.LEVEL_EASY, 4, "racing03"),
		};
		foreach (var (mode, level, track, music) in cases)
		{
			Restart();
			Join(mode, level, track);
			// Prefixing mode, level and track to both strings names the failing row in the
			// assertion message.
			Assert.Contains(mode + " " + level + " " + track + ": [audio] play " + music + " (loop)",
				mode + " " + level + " " + track + ": " + Output());
		}
	}

	[Fact]
	public void RaceWithNoCarChosenQuitsToTheModesSceneWithoutRacingOrSaving()
	{
		// Car ID -1 prints an error, plays no racing music, returns to TrackSelection with
		// "easy_01" as the previous state and writes no save file.
		SaveConfig(TheGame._Controller.AcceleRotate, TheGame._CameraStyle.Horizontal, 1, 1);
		Join(TheGame._Mode.Single, TheGame.LEVEL_EASY, 0, -1);
		string quit = Output();
		Assert.Contains("[error] RacingState : GetCarID no car-ID found", quit);
		Assert.DoesNotContain("[audio] play racing", quit);
		Assert.Equal("TrackSelection", Application.loadedLevelName);
		Assert.Equal("easy_01", StateManager.Instance.GetPrevState());
		Assert.False(TheGame.Instance.RaceIsStarted());
		Assert.False(File.Exists(DataFile("gamesave.txt")));
	}

	[Fact]
	public void RaceStartSavesANewTrackAsOpenedNotDoneAndANewbieCarAsUsed()
	{
		// Starting a race saves the new track as opened but not done and the chosen V8 as used,
		// while the other car stays newbie.
		Join(TheGame._Mode.Single, TheGame.LEVEL_NORMAL, 0, (int)TheGame._CarList.V8);
		Assert.Equal("normal_01", Application.loadedLevelName);

		Restart();
		// The level is chosen again after Restart, before the status of track 0 is read.
		TheGame.Instance.SetLevel(TheGame.LEVEL_NORMAL);
		Assert.Equal((int)TheGame._TrackStatus.OpenNotDone, GameSaveData.Instance().GetTrackStatus(0));
		Assert.Equal((int)TheGame._CarStatus.Used, GameSaveData.Instance().GetCarStatus((int)TheGame._CarList.V8));
		Assert.Equal((int)TheGame._CarStatus.Newbie, GameSaveData.Instance().GetCarStatus((int)TheGame._CarList.Car));
	}

	[Fact]
	public void AdsSwitchToTheBannerForEachRaceAndToAnInterstitialAtEachEnd()
	{
		SaveConfig(TheGame._Controller.AcceleRotate, TheGame._CameraStyle.Horizontal, 1, 1);
		StartRace(TheGame._Mode.Single, TheGame.LEVEL_EASY, 0);
		string start = Output();
		// At the race start the banner loads but is not shown.
		Assert.Contains("[log] Banner Ad. loaded", start);
		Assert.DoesNotContain("[ads] show", start);
		FinishAndClose();
		InOrder(Output(), "[ads] show banner", "[ads] hide banner", "[log] Interstitial Ad. loaded", "[ads] show interstitial");

		// A second race from the track selection switches back to the banner.
		Assert.Equal("TrackSelection", Application.loadedLevelName);
		StartRace(TheGame._Mode.Single, TheGame.LEVEL_EASY, 0);
		// A failure shows the banner. Leaving then hides it, shows an interstitial and plays the
		// menu music, in that order.
		Player.Send("RaceFailedEvent");
		Player.Send("OnRaceResultFailedEnded");
		Assert.Contains("[ads] show banner", Output());
		FailAndLeave();
		Engine.Run(1f);
		InOrder(Output(), "[ads] hide banner", "[ads] show interstitial", "[audio] play menu");
		// The failure's fade has already stopped the racing music; the next screen's keeps playing.
		Assert.True(GameObject.Find("AudioManager").audio.isPlaying);
	}

	[Fact]
	public void ControllerSwappedDuringTheTutorialHudTurnsOnOnlyWhenTheRaceStarts()
	{
		Join(TheGame._Mode.Single, TheGame.LEVEL_EASY, 0);
		Engine.Run(0.6f);
		// A controller swapped while the tutorial shows keeps its pad input off until the
		// tutorial's end is sent. The pad then reads the input camera.
		TheGame.Instance.GetConfig().controller = (int)TheGame._Controller.VirtualPad;
		Player.Send("PauseChangeControl");
		Engine.Frame();
		ButtonBasic left = Find<ButtonBasic>("PadLeft");
		Assert.False(left.allowInputs);

		Player.Send("OnTutorShowBasicHUDEnded");
		Assert.True(left.allowInputs);
		Assert.Same(Find<Camera>("InputCamera"), left.inputCamera);
	}
}

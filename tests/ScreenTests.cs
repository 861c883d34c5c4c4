/*
 * Drives the track selection, scores, race loading and save code through GameTest's player and
 * engine helpers, then checks what is shown and what the game singletons hold. The helpers at the
 * top write score and save files before a screen loads, so each test seeds its own progress. A
 * scene change shows up in the output as a couldn't-be-loaded line for the target scene, often
 * only after a delay that Engine.Run waits out. Restart reloads from the saved files, which is how
 * the round trips are checked.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ScreenTests : GameTest
{
	static void WriteData(string file, string text) { File.WriteAllText(DataFile(file), text); }

	/// <summary>
	/// Writes a full progress section: unlocks is the level-unlock bit mask, champLevel defaults to
	/// easy, and only the first two cars get a non-zero status.
	/// </summary>
	static void WriteSave(int unlocks, int champLevel = TheGame.LEVEL_EASY)
	{
		WriteData("gamesave.txt", "[progress]\nchampLevel=" + champLevel + "\nchampTrack=0\nchampRank=0\nchampDriftBonus=0\nunlocks="
			+ unlocks + "\ncar0=2\ncar1=2\ncar2=0\ncar3=0\ncar4=0\n");
	}

	/// <summary>
	/// The value holds seven comma-separated fields that read back as status, car ID, coins, three
	/// times and a total.
	/// </summary>
	static string EasyScore(int track, string value) { return "score_2_1_" + track + "=" + value + "\n"; }

	/// <summary>
	/// Single mode is set before the load so the screen is built for single-mode scores.
	/// </summary>
	static void OpenTrackSelection()
	{
		TheGame.Instance.SetMode(TheGame.MODE_SINGLE);
		Player.Load("TrackSelection");
	}

	// A button takes no second tap while its last tap is still showing (about 0.13 s).
	static void TapLevel()
	{
		Player.Tap("TrackButtonLevel");
		// 0.2 s outlasts that window, so back-to-back TapLevel calls each register.
		Engine.Run(0.2f);
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so a deactivated object counts as not shown.
	/// </summary>
	static bool Shown(string name) { return GameObject.Find(name) != null; }

	static string MaterialOf(string name) { return Find<Renderer>(name).materials[0].name; }

	static string DebugLine() { return Find<GUIText>("DebugText(Clone)").text; }

	static string RaceLoadGoesTo(int mode, int track, int level = TheGame.LEVEL_EASY)
	{
		// Restart clears the previous call's state so each combination is checked alone; one frame
		// is enough for RaceLoad to switch, and the returned name is where it ended.
		Restart();
		TheGame.Instance.SetMode(mode);
		TheGame.Instance.SetLevel(level);
		TheGame.Instance.SetTrack(track);
		Player.Load("RaceLoad");
		Engine.Frame();
		return Application.loadedLevelName;
	}

	[Fact]
	public void TrackSelectionShowsSavedEasyTracksArrowsStopAtEndsAndLevelTogglesEasyNormal()
	{
		// Track 0 has status 7, car 1, 120 coins and a 93.5 total; tracks 2 and 3 have statuses 5
		// and 6 with zero times; track 4 has no line.
		WriteData("scores.txt", "[scores]\n" + EasyScore(0, "7,1,120,31.2,30.8,31.5,93.5") + EasyScore(1, "2,0,40,40,40,40,120")
			+ EasyScore(2, "5,0,0,0,0,0,0") + EasyScore(3, "6,0,0,0,0,0,0"));
		WriteSave(0);
		OpenTrackSelection();
		// With no tutorial bits set the extra overlay opens, and while it is up the arrow tap
		// leaves the track at 0.
		Assert.True(Shown("TutorialExOverlay(Clone)"));
		Player.Tap("TrackRightButton");
		Assert.Equal("curr. track : 0\n", DebugLine());

		Player.Tap("TutorExButtonClose");
		Assert.False(Shown("TutorialExOverlay(Clone)"));
		// Closing sets bit 2, which keeps the overlay from reopening on later visits.
		Assert.Equal(2, TheGame.Instance.GetTutorExID() & 2);
		Assert.False(Shown("IconLocked"));
		Assert.False(Shown("NewPostNote"));
		// Status 7 gives the gold icon, car 1 shows as V8, and the coins field, 120, becomes the
		// track RP.
		Assert.Equal("ui_champicon_gold", MaterialOf("IconRanking"));
		Assert.Equal("V8", Text("TextRankCar"));
		Assert.Equal("CLASS 1", Text("TextClass"));
		Assert.Equal("Track RP : 120", Text("TextPoints"));
		// The best time is the lowest of the three, 30.8 giving 00:30:80; the total 93.5 s gives
		// 01:33:50 in minutes, seconds and hundredths.
		Assert.Equal("00:30:80\n\n01:33:50", Text("TextBestTimes"));
		Assert.Equal("CAR SELECT", Text("TextButtonNext"));
		// The left arrow is disabled on the first track, so the tap leaves the index at 0.
		Assert.False(Find<ButtonBasic>("TrackLeftButton").IsEnable());
		Player.Tap("TrackLeftButton");
		Assert.Equal("curr. track : 0\n", DebugLine());

		Player.Tap("TrackRightButton");
		Assert.Equal("curr. track : 1\n", DebugLine());
		// Status 2 shows the new note instead of a ranking icon; 40 and 120 s format as 00:40:00
		// and 02:00:00.
		Assert.True(Shown("NewPostNote"));
		Assert.False(Shown("IconRanking"));
		Assert.Equal("00:40:00\n\n02:00:00", Text("TextBestTimes"));
		Player.Tap("TrackRightButton");
		// Status 5 gives bronze; zero times show as dashes.
		Assert.Equal("ui_champicon_bronze", MaterialOf("IconRanking"));
		Assert.Equal("--:--:--\n\n--:--:--", Text("TextBestTimes"));
		Player.Tap("TrackRightButton");
		Assert.Equal("ui_champicon_silver", MaterialOf("IconRanking"));
		Player.Tap("TrackRightButton");
		// Index 4 is the last easy track, so the right arrow disables there and one more tap does
		// nothing.
		Assert.False(Find<ButtonBasic>("TrackRightButton").IsEnable());
		Player.Tap("TrackRightButton");
		Assert.Equal("curr. track : 4\n", DebugLine());
		// With no score line track 4 stays locked, and the next button reads LOCKED.
		Assert.True(Shown("IconLocked"));
		Assert.False(Shown("IconRanking"));
		Assert.Equal("LOCKED", Text("TextButtonNext"));
		Assert.True(Shown("LabelMirror"));
		Assert.Equal("ui_track_easy_01", MaterialOf("TrackLayout"));

		// With no unlocks the level button only alternates easy and normal; a level change returns
		// to track 0 and the class follows the level.
		TapLevel();
		Assert.Equal("NORMAL", Text("TextButtonLevel"));
		Assert.Equal(TheGame.LEVEL_NORMAL, TheGame.Instance.GetLevel());
		Assert.Equal("curr. track : 0\n", DebugLine());
		Assert.Equal("CLASS 2", Text("TextClass"));
		Assert.Equal("ui_track_normal_01_details", MaterialOf("TrackDetails"));
		Assert.Equal("CAR SELECT", Text("TextButtonNext"));
		TapLevel();
		Assert.Equal("EASY", Text("TextButtonLevel"));
	}

	[Fact]
	public void TutorialTrackStepTakesOnlyNextAndMovesOnToCarSelectionThenBackResetsTrack()
	{
		TheGame.Instance.SetTutorID(TheGame.TUTOR_SELECT_TRACK);
		OpenTrackSelection();
		Player.Tap("TutorExButtonClose");
		Assert.True(Shown("B03_GoTutorTrack"));
		Assert.False(Shown("B01_GoTutorLevel"));
		Assert.True(Shown("TutorialIndicator(Clone)"));
		// During this tutorial step these three taps are ignored, so track and level stay at 0 and
		// EASY.
		Player.Tap("TrackRightButton");
		Player.Tap("TrackButtonLevel");
		Player.Tap("TrackBackButton");
		Assert.Equal("curr. track : 0\n", DebugLine());
		Assert.Equal("EASY", Text("TextButtonLevel"));

		// Next advances the tutorial one step, keeps track 0 and, after the wait, heads to car
		// selection, not game selection.
		Player.Tap("TrackNextButton");
		Engine.Run(0.6f);
		Assert.Equal(TheGame.TUTOR_SELECT_TRACK + 1, TheGame.Instance.GetTutorID());
		Assert.Equal(0, TheGame.Instance.GetTrackID());
		string next = Output();
		Assert.Contains("[error] Level 'CarSelection' couldn't be loaded", next);
		Assert.DoesNotContain("GameSelection", next);

		// Past the tutorial step and with bit 2 set, neither overlay nor tutorial button appears;
		// Back now works, resets the track to -1 and leads to game selection.
		Player.Load("TrackSelection");
		Engine.Run(0.6f);
		Assert.False(Shown("TutorialExOverlay(Clone)"));
		Assert.False(Shown("B03_GoTutorTrack"));
		Player.Tap("TrackRightButton");
		Player.Tap("TrackBackButton");
		Engine.Run(0.6f);
		Assert.Equal(-1, TheGame.Instance.GetTrackID());
		Assert.Contains("[error] Level 'GameSelection' couldn't be loaded", Output());
	}

	[Fact]
	public void ScoresTogglesChampAndSingleTitlesAndBackGoesToGameSelectionAfterDelay()
	{
		Player.Load("Scores");
		// Champ is the default tab; each tab button swaps the ON and OFF titles of both tabs.
		Assert.True(Shown("TitleChampON"));
		Assert.False(Shown("TitleSingleON"));
		Player.Tap("ScoresButtonSingle");
		Assert.False(Shown("TitleChampON"));
		Assert.True(Shown("TitleChampOFF"));
		Assert.True(Shown("TitleSingleON"));
		Assert.False(Shown("TitleSingleOFF"));
		Player.Tap("ScoresButtonChamp");
		Assert.True(Shown("TitleChampON"));
		Assert.False(Shown("TitleChampOFF"));
		Assert.False(Shown("TitleSingleON"));
		Assert.True(Shown("TitleSingleOFF"));

		// Back switches scenes after between 0.25 and 0.35 s.
		Player.Tap("ScoresButtonBack");
		Engine.Run(0.25f);
		Assert.DoesNotContain("GameSelection", Output());
		Engine.Run(0.1f);
		Assert.Contains("[error] Level 'GameSelection' couldn't be loaded", Output());
		Assert.False(Shown("Scores"));
	}

	[Fact]
	public void RaceLoadGoesToTrackOfEachModeAndFallsBackToTitle()
	{
		// The saved hard champ level overrides the easy level passed in, so champ track 1 gives
		// hard_02.
		WriteSave(0, TheGame.LEVEL_HARD);
		// Single mode uses the level set, and scene numbers are the index plus one: normal track 2
		// gives normal_03.
		Assert.Equal("normal_03", RaceLoadGoesTo((int)TheGame._Mode.Single, 2, TheGame.LEVEL_NORMAL));
		Assert.Equal("hard_02", RaceLoadGoesTo((int)TheGame._Mode.Champ, 1));
		Assert.Equal("super_01_m", RaceLoadGoesTo((int)TheGame._Mode.Chall, 3));
		Assert.Equal("Title", RaceLoadGoesTo((int)TheGame._Mode.Chall, 5));
		Assert.Contains("Challenge track not available", Output());
		Assert.Equal("Title", RaceLoadGoesTo((int)TheGame._Mode.Single, -1));
		Assert.Contains("[error] RaceLoad : Track-ID invalid", Output());
		Assert.Equal("Title", RaceLoadGoesTo((int)TheGame._Mode.None, 0));
		Assert.Contains("[error] RaceLoad : something wrong here, Game-Mode invalid", Output());
	}

	[Fact]
	public void ConfigScoresAndProgressSavedAreReadBackAtNextStart()
	{
		// Track 0 scores are seeded before the save and must survive it, with floats such as 31.25
		// and 93.55 read back exactly.
		WriteData("scores.txt", "[scores]\n" + EasyScore(0, "7,1,120,31.25,30.8,31.5,93.55"));
		TheGame game = TheGame.Instance;
		game.GetConfig().controller = (int)TheGame._Controller.VirtualPad;
		game.GetConfig().camStyle = (int)TheGame._CameraStyle.Vertical;
		game.SetTutorID(5);
		game.SetTutorStatus((int)TheGame._TutorStat.Complete);
		game.SetTutorExID(2);
		game.SaveConfig();
		ScoresManager.Instance().SetStatus(TheGame.MODE_SINGLE, TheGame.LEVEL_EASY, 2, ScoresManager.STAGESCORE_RANK_SILVER);
		ScoresManager.Instance().Save();
		GameSaveData.Instance().SetCarStatus(2, (int)TheGame._CarStatus.Ready);
		GameSaveData.Instance().Save();

		Restart();
		Assert.True(TheGame.Instance.UseVirtualPad());
		Assert.Equal((int)TheGame._CameraStyle.Vertical, TheGame.Instance.GetConfig().camStyle);
		Assert.Equal(5, TheGame.Instance.GetTutorID());
		Assert.False(TheGame.Instance.IsTutorActive());
		Assert.Equal(2, TheGame.Instance.GetTutorExID());
		ScoresManager._score first = ScoresManager.Instance().GetScore(TheGame.MODE_SINGLE, TheGame.LEVEL_EASY, 0);
		Assert.Equal(new object[] { 7, 1, 120, 31.25f, 30.8f, 31.5f, 93.55f },
			new object[] { first._status, first._carID, first._coins, first._time1, first._time2, first._time3, first._timeTotal });
		Assert.Equal((int)TheGame._CarStatus.Ready, GameSaveData.Instance().GetCarStatus(2));
		// Car 1 was never set, so it keeps the new-save Newbie status.
		Assert.Equal((int)TheGame._CarStatus.Newbie, GameSaveData.Instance().GetCarStatus(1));

		TheGame.Instance.SetTrack(2);
		OpenTrackSelection();
		// The saved bit 2 keeps the overlay closed, and track 2's silver rank shows on open.
		Assert.False(Shown("TutorialExOverlay(Clone)"));
		Assert.Equal("ui_champicon_silver", MaterialOf("IconRanking"));
	}

	[Fact]
	public void NewSaveOpensFirstTrackOfEachLevelLocksTheRestAndHasTwoNewbieCars()
	{
		// For every mode and level only track 0 starts open as new; all other tracks start locked.
		for (int mode = 0; mode <= (int)TheGame._Mode.Chall; mode++)
			for (int level = TheGame.LEVEL_EASY; level <= TheGame.LEVEL_EXTRA; level++)
				for (int track = 0; track < TheGame.Instance.GetTrackDataCount(level); track++)
					Assert.Equal(track == 0 ? (int)TheGame._TrackStatus.OpenNewbie : ScoresManager.STAGESCORE_STATUS_LOCKED,
						ScoresManager.Instance().GetScore(mode, level, track)._status);
		int[] cars = new int[5];
		for (int car = 0; car < cars.Length; car++) cars[car] = GameSaveData.Instance().GetCarStatus(car);
		int newbie = (int)TheGame._CarStatus.Newbie, locked = (int)TheGame._CarStatus.Locked;
		Assert.Equal(new[] { newbie, newbie, locked, locked, locked }, cars);
		Assert.Equal(0, GameSaveData.Instance().GetUnlocks());
		Assert.Equal(TheGame.LEVEL_EASY, GameSaveData.Instance().GetChampLevel());
	}

	[Fact]
	public void GameSaveTrackStatusIsSingleModeScoreAtCurrentLevel()
	{
		// Track status goes through to the single-mode score at whatever level is current at the
		// call; champ scores stay locked.
		TheGame.Instance.SetLevel(TheGame.LEVEL_HARD);
		GameSaveData.Instance().SetTrackStatus(3, ScoresManager.STAGESCORE_RANK_GOLD);
		Assert.Equal(ScoresManager.STAGESCORE_RANK_GOLD, ScoresManager.Instance().GetScore(TheGame.MODE_SINGLE, TheGame.LEVEL_HARD, 3)._status);
		Assert.Equal(ScoresManager.STAGESCORE_STATUS_LOCKED, ScoresManager.Instance().GetScore((int)TheGame._Mode.Champ, TheGame.LEVEL_HARD, 3)._status);
		ScoresManager.Instance().SetStatus(TheGame.MODE_SINGLE, TheGame.LEVEL_NORMAL, 3, ScoresManager.STAGESCORE_STATUS_COMPLETED);
		Assert.Equal(ScoresManager.STAGESCORE_RANK_GOLD, GameSaveData.Instance().GetTrackStatus(3));
		TheGame.Instance.SetLevel(TheGame.LEVEL_NORMAL);
		Assert.Equal(ScoresManager.STAGESCORE_STATUS_COMPLETED, GameSaveData.Instance().GetTrackStatus(3));
	}

	[Fact]
	public void TrackAndChallengeDataAreRefusedOutOfRange()
	{
		TheGame game = TheGame.Instance;
		TheGame._TrackData track = new TheGame._TrackData();
		// Easy accepts indexes 0 to 4; level 0 and levels past extra are refused, while extra has
		// a track at index 5.
		Assert.False(game.GetTrackData(TheGame.LEVEL_EASY, -1, ref track));
		Assert.False(game.GetTrackData(TheGame.LEVEL_EASY, 5, ref track));
		Assert.False(game.GetTrackData(0, 0, ref track));
		Assert.False(game.GetTrackData(TheGame.LEVEL_EXTRA + 1, 0, ref track));
		Assert.True(game.GetTrackData(TheGame.LEVEL_EXTRA, 5, ref track));
		Assert.Equal(new[] { "extra_02_m", "ui_track_extra_02", "ui_track_extra_02_details" }, new[] { track.scene, track.icon, track.details });
		List<string> list = null;
		// Failed lookups leave the ref list null; only group 0 is accepted, with five tracks.
		Assert.False(game.GetChallengeTracks(-1, ref list));
		Assert.False(game.GetChallengeTracks(1, ref list));
		Assert.Null(list);
		Assert.True(game.GetChallengeTracks(0, ref list));
		Assert.Equal(5, list.Count);
	}

	[Fact]
	public void TutorExBitsAreOredAndResetClearsThemAll()
	{
		// Bits are ORed in, so repeating 2 changes nothing and 1 then 2 gives 3.
		TheGame.Instance.SetTutorExID(1);
		TheGame.Instance.SetTutorExID(2);
		TheGame.Instance.SetTutorExID(2);
		Assert.Equal(3, TheGame.Instance.GetTutorExID());
		TheGame.Instance.ResetTutorExID();
		Assert.Equal(0, TheGame.Instance.GetTutorExID());
	}

	[Fact]
	public void LevelButtonCyclesUpToHighestUnlockedLevelThenWrapsToEasy()
	{
		// Every level up to the highest unlock bit set joins the cycle, so hard plus extra still
		// shows super.
		int[] unlocks = { TheGame.UNLOCK_HARD, TheGame.UNLOCK_SUPER, TheGame.UNLOCK_HARD | TheGame.UNLOCK_EXTRA };
		string[] cycles = { "NORMAL HARD EASY", "NORMAL HARD SUPER EASY", "NORMAL HARD SUPER EXTRA EASY" };
		for (int i = 0; i < unlocks.Length; i++)
		{
			Restart();
			WriteSave(unlocks[i]);
			OpenTrackSelection();
			Player.Tap("TutorExButtonClose");
			string seen = string.Empty;
			// Case i takes i+3 taps, enough to wrap once to EASY; for i=1 that is four taps,
			// NORMAL HARD SUPER EASY.
			for (int tap = 0; tap <= i + 2; tap++)
			{
				TapLevel();
				seen += (tap > 0 ? " " : string.Empty) + Text("TextButtonLevel");
				if (seen.EndsWith("EXTRA"))
				{
					// At extra, six right taps stop at index 5, the last track.
					for (int right = 0; right < 6; right++) Player.Tap("TrackRightButton");
					Assert.Equal("curr. track : 5\n", DebugLine());
				}
			}
			Assert.Equal(cycles[i], seen);
		}
	}
}

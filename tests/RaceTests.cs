using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using System.IO;

public class RaceTests : GameTest
{
	readonly ITestOutputHelper log;
	public RaceTests(ITestOutputHelper l) { log = l; }
	void Race(TheGame._Mode mode, int level, int track, int car = 0)
	{
		TheGame.Instance.SetMode((int)mode);
		TheGame.Instance.SetLevel(level);
		TheGame.Instance.SetTrack(track);
		TheGame.Instance.SetCar(car);
		Player.Load("RaceLoad");
		Engine.Run(0.1f);
	}

	[Fact]
	public void Music()
	{
		foreach (var (m, l, t) in new[] { (TheGame._Mode.Single, 1, 1), (TheGame._Mode.Single, 1, 2), (TheGame._Mode.Single, 1, 3), (TheGame._Mode.Single, 5, 2), (TheGame._Mode.Single, 5, 3), (TheGame._Mode.Single, 5, 4), (TheGame._Mode.Single, 5, 5), (TheGame._Mode.Chall, 1, 1), (TheGame._Mode.Chall, 1, 2), (TheGame._Mode.Chall, 1, 3), (TheGame._Mode.Chall, 1, 4) })
		{
			Restart();
			Race(m, l, t);
			log.WriteLine(m + " " + l + " " + t + " " + Application.loadedLevelName + ": " + Output());
		}
	}

	[Fact]
	public void NoCar()
	{
		Race(TheGame._Mode.Single, 1, 0, -1);
		Engine.Run(1f);
		log.WriteLine(Output() + Application.loadedLevelName + TheGame.Instance.IsTutorActive());
		Player.Look();
		log.WriteLine(Output());
	}

	[Fact]
	public void Failed()
	{
		Race(TheGame._Mode.Single, 1, 0);
		Engine.Run(0.6f);
		Player.Send("OnTutorShowBasicHUDEnded");
		Player.Send("RaceFailedEvent");
		Player.Call("TheGame", "SetRaceStatus", "2");
		log.WriteLine("A " + Output());
		Engine.Run(1f);
		Player.Key();
		Engine.Run(1f);
		log.WriteLine("B " + Output());
		Engine.Run(1f);
		Player.Key();
		log.WriteLine("C " + Output());
		Engine.Run(0.6f);
		log.WriteLine("D " + Output() + Application.loadedLevelName);
	}

	[Fact]
	public void Swap()
	{
		Race(TheGame._Mode.Single, 1, 0);
		Engine.Run(0.6f);
		Player.Send("OnTutorShowBasicHUDEnded");
		Engine.Run(0.1f);
		log.WriteLine("pad " + Find<ButtonBasic>("PadAccel").allowInputs);
		TheGame.Instance.GetConfig().controller = 3;
		Player.Send("PauseChangeControl");
		Engine.Run(0.1f);
		log.WriteLine("padL " + Find<ButtonBasic>("PadLeft").allowInputs + (Find<ButtonBasic>("PadLeft").inputCamera != null));
		Player.Send("PauseUseCameraFront");
		Player.Look();
		log.WriteLine(Output());
		log.WriteLine("" + (Find<Skydome>("Skydome").cam == Find<Camera>("CarCameraFront")));
		TheGame.Instance.GetConfig().controller = 2;
		Player.Send("PauseChangeControl");
		Engine.Run(0.1f);
		Player.Look();
		log.WriteLine(Output());
	}

	[Fact]
	public void Champ()
	{
		File.WriteAllText(DataFile("gamesave.txt"), "[progress]\nchampLevel=3\nchampTrack=5\nchampRank=0\nchampDriftBonus=0\nunlocks=0\ncar0=3\ncar1=2\ncar2=0\ncar3=0\ncar4=0\n");
		Race(TheGame._Mode.Champ, 1, 4);
		log.WriteLine(Application.loadedLevelName + " " + TheGame.Instance.GetRank());
		Engine.Run(0.6f);
		Player.Send("OnTutorShowBasicHUDEnded");
		Player.Call("TheGame", "SetTotalRank", "3");
		Player.Send("RaceFinishedEvent");
		Player.Send("OnRaceResultBannersEnded");
		Player.Tap("RaceResultButtonClose");
		Engine.Run(0.6f);
		log.WriteLine(Output());
		log.WriteLine(File.ReadAllText(DataFile("gamesave.txt")));
	}
}

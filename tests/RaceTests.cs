using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class RaceTests : GameTest
{
	readonly ITestOutputHelper log;
	public RaceTests(ITestOutputHelper l) { log = l; }

	[Fact]
	public void Explore()
	{
		TheGame.Instance.SetMode((int)TheGame._Mode.Single);
		TheGame.Instance.SetLevel(TheGame.LEVEL_EASY);
		TheGame.Instance.SetTrack(0);
		TheGame.Instance.SetCar(0);
		Player.Load("RaceLoad");
		Engine.Run(0.1f);
		log.WriteLine("A:" + Output());
		Engine.Run(0.6f);
		log.WriteLine("B:" + Output());
		Player.Look();
		log.WriteLine("look:" + Output());
		Player.Send("OnTutorShowBasicHUDEnded");
		log.WriteLine("C:" + Output() + TheGame.Instance.RaceIsStarted());
		Player.Send("RaceFinishedEvent");
		Engine.Run(0.1f);
		log.WriteLine("D:" + Output());
		Player.Send("OnRaceResultBannersEnded");
		Engine.Run(0.1f);
		log.WriteLine("E:" + Output());
		Player.Look();
		log.WriteLine("look:" + Output());
		Player.Tap("RaceResultButtonClose");
		Engine.Run(0.7f);
		log.WriteLine("F:" + Output());
		Player.Look();
		log.WriteLine("look:" + Output());
		log.WriteLine(System.IO.File.ReadAllText(DataFile("scores.txt")));
		log.WriteLine(System.IO.File.ReadAllText(DataFile("config.txt")));
	}
}

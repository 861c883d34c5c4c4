using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
	[Fact]
	public void TitleFadesInPlaysMenuMusicShowsBannerAndStartGoesToGameSelection()
	{
		Player.Load("Title");
		string start = Output();
		Assert.Contains("[audio] play menu (loop) volume 0.75", start);
		Assert.Contains("[ads] show banner", start);
		Player.Tap("TitleButtonTap2Start");
		Assert.DoesNotContain("01_touched", Output());

		Engine.Run(0.6f);
		Player.Tap("TitleButtonTap2Start");
		Engine.Run(1.1f);
		string tapped = Output();
		Assert.Contains("[audio] play tap2start", tapped);
		Assert.Contains("Level 'GameSelection' couldn't be loaded", tapped);
		Assert.Equal(1, TheGame.Instance.GetTutorID());
		Assert.Equal("Title", StateManager.Instance.GetPrevState());
	}
}

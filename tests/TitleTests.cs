/*
 * Loads the title scene and checks its music, ad banner and button navigation, reading each result
 * from the output log.
 */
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
		// An immediate tap is ignored while the screen fades in; after the wait, the start tap
		// plays its sound, sets the tutorial step to 1 and records Title as the previous state.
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

	[Fact]
	public void TitleTermsOpensTheTermsPageAndOptionsGoesToTheOptionsMenu()
	{
		Player.Load("Title");
		Engine.Run(0.6f);
		Player.Tap("ButtonTerms");
		Assert.Contains("[url] http://mobilegames.example/terms_of_service.html", Output());

		// Options switches scenes after between 0.2 and 0.4 s and leaves the tutorial step at 0.
		Player.Tap("TitleButtonConfig");
		Engine.Run(0.2f);
		Assert.DoesNotContain("OptionsMenu", Output());
		Engine.Run(0.2f);
		Assert.Contains("Level 'OptionsMenu' couldn't be loaded", Output());
		Assert.Equal(0, TheGame.Instance.GetTutorID());
	}
}

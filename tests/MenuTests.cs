/*
 * Checks the menu side of the game through Player processes: the loading screen, the first-run
 * welcome and what it saves, panel navigation, the language toggle, customisation, the globe
 * button and the bounds of the single-player options. Tests wait 3.5 seconds for the menu before
 * clicking, then read Show's dump by path suffix. Some checks read the whole log that Quit
 * returns, for lines such as a button that did not respond.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Player;

/// <summary>Start-up, first run, the main menu, language, customisation, decoration, single-player options.</summary>
public class MenuTests
{
	[Fact]
	public void StartUpShowsTheLoadingScreenThenTheMainMenu()
	{
		using (var player = new Player())
		{
			player.Send("wait 1");
			// One second in, the loading screen is still up.
			Assert.Equal("Loading...", Text(player.Show(), "LoadingScreen/txtLoading"));
			player.Send("wait 2.5");
			List<string> menu = player.Show();
			// output keeps every line read so far, so its last scene header names the scene of the
			// latest dump.
			Assert.Equal("=== scene MainMenu", player.output.Last(l => l.StartsWith("=== scene")));
			Assert.Equal("Play", Text(menu, "pnlMain/btnPlay/Text"));
		}
	}

	[Fact]
	public void FirstRunAsksANameAndAPlaneAndALaterRunSkipsIt()
	{
		string dir;
		// firstRun: true writes no prefs file, so the game opens on the welcome screen.
		using (var player = new Player(firstRun: true))
		{
			dir = player.dir;
			// Apply is clicked before any name is typed, and the welcome screen must still be
			// showing afterwards.
			player.Send("wait 3.5", "click btnApply");
			Assert.Equal("Welcome to Paper Plane!", Text(player.Show(), "pnlWelcome/txtWelcome"));
			player.Send("type inp_PlayerName Alice", "wait 0.1", "click btnApply", "click btn_SelectPlane", "click Rocket", "click btnClose", "wait 0.5");
			List<string> screen = player.Show();
			Assert.Equal("Rocket", Text(screen, "pnlSelectPlane/btn_SelectPlane/Text"));
			Assert.Contains("animation Canvas/WelcomeScreen plays welcomeScreen_BackgroundFadeOut", screen);
			// The log of the whole run must record a btnApply click that got no response.
			Assert.Contains("click btnApply: the button does not respond", player.Quit());
		}
		// Same folder and again no prefs written by the test, so the game reads only what the
		// first run saved on its own.
		using (var again = new Player(dir: dir, firstRun: true))
		{
			again.Send("wait 3.5", "click btnSettings", "wait 1.5", "click btnCustomisations", "wait 0.2");
			List<string> screen = again.Show();
			Assert.Null(Text(screen, "pnlWelcome/txtWelcome"));
			Assert.Equal("Alice", Text(screen, "pnlCustomisations/inp_Name"));
			Assert.Equal("Rocket", Text(screen, "pnlPlanes/btn_SelectPlane/Text"));
		}
	}

	[Fact]
	public void MainMenuPanelsScrollInAndOutLinksOpenAndEscapeQuits()
	{
		using (var player = new Player())
		{
			player.Send("wait 3.5", "click btnSingleplayer", "wait 1.5");
			List<string> screen = player.Show();
			Assert.Equal("Choose a map", Text(screen, "pnlSingleplayer/txtChooseLevel"));
			// A null result means the main panel has scrolled out of the dump.
			Assert.Null(Text(screen, "pnlMain/btnPlay/Text"));
			player.Send("click btnBackSingleplayer", "wait 1.5", "click btnMultiplayer", "wait 1.5");
			Assert.Equal("Search a lobby", Text(player.Show(), "JoinOrHost/btnSearchLobby/Text"));
			player.Send("click btnBackMultiplayer", "wait 1.5", "click btnSettings", "wait 1.5", "click btnAbout", "wait 0.1");
			Assert.Equal("Fly your paper plane to every destination.", Text(player.Show(), "pnlAbout/txtAbout"));
			player.Send("click btnWebsite", "click btnBackAbout", "click btnBackSettings", "wait 1.5");
			Assert.Equal("Play", Text(player.Show(), "pnlMain/btnPlay/Text"));
			// This show comes after Escape. If Escape has quit the game, no dump follows, so only
			// the four Show calls above leave a MainMenu header.
			player.Send("key Escape", "wait 0.5", "show");
			string output = player.Quit();
			// The website click leaves its trace only in the log.
			Assert.Contains("OpenURL: http://gamestudio.example", output);
			Assert.Equal(4, output.Split('\n').Count(l => l == "=== scene MainMenu"));
		}
	}

	[Fact]
	public void TheFlagButtonSwapsEveryTextAndTheButtonSprites()
	{
		using (var player = new Player())
		{
			player.Send("wait 3.5", "click btnLanguage", "wait 0.1");
			List<string> screen = player.Show();
			Assert.Equal("Spelen", Text(screen, "pnlMain/btnPlay/Text"));
			Assert.Equal("Papieren Vliegtuig", Text(screen, "pnlMain/txtTitle"));
			Assert.Contains("image Canvas/ScrollContent/pnlMain/btnLanguage = btn_nl", screen);
			Assert.Contains("image Canvas/ScrollContent/pnlMain/btnLanguage/imgFlag = flag_nl", screen);
			player.Send("click btnLanguage", "wait 0.1");
			// A second click of the flag toggles the texts back to English.
			Assert.Equal("Play", Text(player.Show(), "pnlMain/btnPlay/Text"));
		}
	}

	[Fact]
	public void CustomisationChoosesAPlaneAndANameButAnEmptyNameKeepsTheOld()
	{
		using (var player = new Player("Bob"))
		{
			player.Send("wait 3.5", "click btnSettings", "wait 1.5", "click btnCustomisations", "click btn_SelectPlane", "click Zeppelin", "wait 0.1");
			List<string> screen = player.Show();
			Assert.Equal("Zeppelin", Text(screen, "pnlPlanes/btn_SelectPlane/Text"));
			Assert.Contains("image Canvas/ScrollContent/pnlCustomisations/pnlPlanes/btn_SelectPlane/Image = plane_zeppelin", screen);
			// Picks the plane button by its position in the list rather than by a name.
			player.Send("click btn_SelectPlane", "click btnPlane(Clone)#2 # the second plane", "wait 0.1");
			Assert.Equal("Jet", Text(player.Show(), "pnlPlanes/btn_SelectPlane/Text"));
			// Typing with no text empties the field, and saving must keep the old name.
			player.Send("type inp_Name", "click btnSaveName", "wait 0.1");
			Assert.Equal("Bob", Text(player.Show(), "pnlCustomisations/inp_Name"));
			player.Send("type inp_Name Robert", "click btnSaveName", "wait 0.1");
			// Quit ends the process first, so the prefs file is read after the game has exited.
			player.Quit();
			Assert.Contains("PlayerName\tRobert", System.IO.File.ReadAllText(System.IO.Path.Combine(player.dir, "playerprefs.txt")));
		}
	}

	[Fact]
	public void TheGlobeSwapsItsFlagAndThePlaneAnimates()
	{
		using (var player = new Player())
		{
			player.Send("wait 3.5");
			string flag = Text(player.Show(), "btnGlobe/imgGlobeFlag");
			player.Send("click btnGlobe", "wait 0.2");
			Assert.Contains("animation Canvas/ScrollContent/pnlMain/btnGlobe/pnlEarth plays full world rotation", player.Show());
			player.Send("click btnGlobe", "wait 2.5");
			List<string> screen = player.Show();
			// The flag is read before the globe clicks and must differ once the rotation has
			// finished.
			Assert.NotEqual(flag, Text(screen, "btnGlobe/imgGlobeFlag"));
			Assert.Contains("animation Canvas/ScrollContent/pnlMain/btnGlobe/pnlEarth plays world rotation 1", screen);
			Assert.Contains(screen, l => l.StartsWith("animation Canvas/ScrollContent/pnlMain/MainMenuPlane plays mm_plane_"));
			// One of the two globe clicks must be logged as ignored.
			Assert.Contains("click btnGlobe: the button does not respond", player.Quit());
		}
	}

	[Fact]
	public void SinglePlayerOptionsKeepTheirBoundsAndStartTheGame()
	{
		using (var player = new Player())
		{
			player.Send("wait 3.5", "click btnSingleplayer", "wait 1.5", "click btnEurope", "wait 1.5", "click btnFewerCheckpoints");
			// Fewer checkpoints stops at one.
			Assert.Equal("1", Text(player.Show(), "txt_checkpoints"));
			player.Send("call PresentationMenuManager SetCheckpointAmount 200");
			// The call sets the amount directly, and 200 is cut down to 99.
			Assert.Equal("99", Text(player.Show(), "txt_checkpoints"));
			player.Send("click btnTimeAttack", "wait 0.1");
			Assert.Equal("1:00", Text(player.Show(), "txt_playtime"));
			player.Send("click btnLessTime", "click btnLessTime");
			// From the one-minute default, two steps of less time reach 0:30.
			Assert.Equal("0:30", Text(player.Show(), "txt_playtime"));
			player.Send("call PresentationMenuManager SetTimeAttackTime 1000");
			// 1000 seconds is cut down to five minutes.
			Assert.Equal("5:00", Text(player.Show(), "txt_playtime"));
			player.Send("click btnCloseOptions", "wait 1.5");
			Assert.Null(Text(player.Show(), "pnlGameOptions/btnStart/Text"));
			player.Send("click btnNetherlands", "wait 1.5", "click btnTimeAttack", "click btnStart", "wait 1.5");
			List<string> game = player.Show();
			Assert.Contains(game, l => l.StartsWith("sprite Netherlands(Clone)"));
			// The time set under another map still holds after switching maps and starting.
			Assert.Equal("5:00", Text(game, "txtTimer"));
		}
	}

	[Fact]
	public void PlayStartsAQuickRaceOfTenDestinations()
	{
		using (var player = new Player())
		{
			player.Send("wait 3.5", "click btnPlay", "wait 1.5");
			List<string> game = player.Show();
			// Play needs no map or mode choice: it opens a ten-destination race on the Netherlands
			// map.
			Assert.Equal("0/10", Text(game, "txtCheckpoint"));
			Assert.Contains(game, l => l.StartsWith("sprite Netherlands(Clone)"));
		}
	}
}

/*
 * Drives the game from the main menu into single-player rounds and checks the in-game display and
 * end screen for race, time attack and survival, plus pause, a destination that times out and the
 * arrow buttons. Start clicks through the menus with a wait after each click. Seconds turns the
 * timer text into a number so readings taken at different moments can be compared. Each test holds
 * one Player in a using block, so its game process is killed when the test ends.
 */
using System.Collections.Generic;
using Xunit;
using static Player;

/// <summary>Race, Time Attack, Survival, pause, a destination out of time, the arrow buttons.</summary>
public class GameTests
{
	/// <summary>From the main menu, as a player does: map, mode, its options, then Start.</summary>
	static Player Start(string level = "btnNetherlands", string mode = "btnRace", params string[] options)
	{
		// The plane number stored in the prefs matches the index the tests pass to Fly, which
		// looks for the sprite Plane1(Clone).
		var player = new Player(plane: 1);
		// The waits let the loading screen and each panel finish before the next click.
		player.Send("wait 3.5", "click btnSingleplayer", "wait 1.5", "click " + level, "wait 1.5", "click " + mode);
		// Options are raw commands such as "click btnMoreCheckpoints". With none given, nothing
		// extra is sent and the mode keeps its defaults.
		player.Send(options);
		player.Send("click btnStart", "wait 5");
		return player;
	}

	/// <summary>
	/// Splits the "m:ss" text, so "1:00" gives 60 and "0:30" gives 30. A missing txtTimer line
	/// makes Text return null, and the Split then throws.
	/// </summary>
	static int Seconds(List<string> screen) { string[] clock = Text(screen, "txtTimer").Split(':'); return int.Parse(clock[0]) * 60 + int.Parse(clock[1]); }

	[Fact]
	public void ARaceVisitsEachDestinationAndEndsWithScoreTimeAndCount()
	{
		using (Player player = Start("btnEurope", "btnRace", "click btnMoreCheckpoints"))
		{
			Assert.Equal("0/2", Text(player.Show(), "txtCheckpoint"));
			// With no done test, Fly stops at the end screen. The Europe table supplies the
			// destination coordinates.
			List<string> end = player.Fly(1, map: Scenes.Europe);
			Assert.Equal("2", Text(end, "txtfld_Locations"));
			Assert.EndsWith(" sec", Text(end, "txtfld_Time"));
			Assert.InRange(int.Parse(Text(end, "txtfld_TotalScore")), 1000, 1500);
			Assert.Null(Text(end, "txtCheckpoint"));
		}
	}

	[Fact]
	public void TimeAttackCountsDownBringsANewDestinationAfterEachAndEndsAtZero()
	{
		using (Player player = Start("btnNetherlands", "btnTimeAttack", "click btnLessTime"))
		{
			List<string> screen = player.Show();
			int start = Seconds(screen);
			// The range allows for seconds that have already run off during Start's five-second
			// wait.
			Assert.InRange(start, 25, 30);
			string first = Text(screen, "txtDestination");
			// Stops as soon as the counter reads anything but "0", that is, right after the first
			// destination.
			screen = player.Fly(1, s => Text(s, "txtCheckpoint") != "0");
			Assert.NotEqual(first, Text(screen, "txtDestination"));
			Assert.InRange(Seconds(screen), 1, start - 1);
			// At most start - 1 seconds remain, which is at most 29, so after 30 seconds the round
			// has surely ended.
			player.Send("wait 30");
			List<string> end = player.Show();
			Assert.Equal("30 sec", Text(end, "txtfld_Time"));
			Assert.Equal(Text(screen, "txtCheckpoint"), Text(end, "txtfld_Locations"));
		}
	}

	[Fact]
	public void SurvivalAddsTimeForEachDestinationAndEndsWhenTheClockRunsOut()
	{
		using (Player player = Start("btnNetherlands", "btnSurvival"))
		{
			List<string> before = player.Fly(1, s => Text(s, "txtCheckpoint") != "0");
			player.Send("wait 1.5");
			List<string> after = player.Show();
			// The later reading includes the time that reaching the destination added, less the
			// 1.5 seconds that ran off in between.
			Assert.InRange(Seconds(after) - Seconds(before), 3, 5);
			// Waiting one second past the remaining time ensures the clock has reached zero.
			player.Send("wait " + (Seconds(after) + 1));
			List<string> end = player.Show();
			Assert.Equal("1", Text(end, "txtfld_Locations"));
			// Removing "sec" leaves a trailing space, which float.Parse accepts. The invariant
			// culture reads the decimal point the same way on any machine.
			Assert.InRange(float.Parse(Text(end, "txtfld_Time").Replace("sec", ""), System.Globalization.CultureInfo.InvariantCulture), 35f, 36.5f);
		}
	}

	[Fact]
	public void PauseStopsTheClockThenResumeRestartAndBackToTheMainMenu()
	{
		using (Player player = Start("btnNetherlands", "btnTimeAttack"))
		{
			player.Send("click btnPause", "wait 1");
			List<string> paused = player.Show();
			Assert.Equal("Paused", Text(paused, "pnlPause/txtPaused"));
			player.Send("wait 2");
			// Identical timer text two seconds apart shows that the clock is stopped.
			Assert.Equal(Text(paused, "txtTimer"), Text(player.Show(), "txtTimer"));
			player.Send("click btnResume", "wait 2");
			List<string> playing = player.Show();
			Assert.Null(Text(playing, "txtPaused"));
			Assert.NotEqual(Text(paused, "txtTimer"), Text(playing, "txtTimer"));
			player.Send("click btnPause", "click btnRestartPause", "wait 2");
			// Restart brings the clock back to the full default of one minute.
			Assert.Equal("1:00", Text(player.Show(), "txtTimer"));
			player.Send("click btnPause", "click btnMainMenuPause", "wait 2");
			Assert.Equal("Play", Text(player.Show(), "btnPlay/Text"));
			player.Send("click btnPlay", "wait 2");
			Assert.Equal("0/10", Text(player.Show(), "txtCheckpoint"));
		}
	}

	[Fact]
	public void ADestinationNotReachedInTimeIsReplaced()
	{
		using (Player player = Start())
		{
			string first = Text(player.Show(), "txtDestination");
			// No input is sent, so the plane reaches nothing while the first destination runs out
			// of time.
			player.Send("wait 15.5");
			List<string> screen = player.Show();
			Assert.NotEqual(first, Text(screen, "txtDestination"));
			Assert.Equal("0/1", Text(screen, "txtCheckpoint"));
		}
	}

	[Fact]
	public void HeldArrowButtonsSteerThePlaneNamedPlane()
	{
		using (Player player = Start("btnEurope"))
		{
			Assert.Equal(0, Facing(player.Show(), "Plane"));
			player.Send("hold btnRight", "wait 0.5", "unhold btnRight");
			// Half a second of holding right turns the plane about 46 degrees, so about 90 per
			// second. One second of holding left then gives 46 - 90 = -44, which wraps to 316.
			Assert.InRange(Facing(player.Show(), "Plane"), 44, 48);
			player.Send("hold btnLeft", "wait 1", "unhold btnLeft");
			Assert.InRange(Facing(player.Show(), "Plane"), 314, 318);
		}
	}
}

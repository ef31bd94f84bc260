/*
 * Runs a Server process and several Player processes to check lobby listing, joining, leaving and
 * closing, chat, planes seen across clients, a race and its score board, the presentation lobby
 * and clients losing the server. The collection attribute keeps these tests from running at the
 * same time. InLobby brings players in through the menus, with a Show after each, so one player's
 * commands are handled before the next acts. Pause freezes a client, so messages sent meanwhile
 * queue up and are handled together on resume.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Player;

/// <summary>Lobbies, chat, flying in the lobby, games, the presentation lobby and a lost server: the server stand-in and the players as separate processes, one server at a time (port 8888).</summary>
[Collection("server")]
public class MultiplayerTests
{
	/// <summary>
	/// The prefix turns a lobby path suffix into the full canvas path used in the presentation
	/// test.
	/// </summary>
	const string Lobby = "Canvas/ScrollContent/pnlMultiplayer/";

	/// <summary>Alice makes a lobby; the others search and join it by its button.</summary>
	static Player[] InLobby(params string[] names)
	{
		// Each player's list index is also its plane number, so Position and Fly called with that
		// index find its Plane sprite.
		Player[] players = names.Select((n, i) => new Player(n, i)).ToArray();
		players[0].Send("wait 3.5", "click btnMultiplayer", "wait 1.5", "click btnCreateLobby", "wait 1");
		// Show waits for a dump, so the lobby exists before any guest searches.
		players[0].Show();
		foreach (Player guest in players.Skip(1))
		{
			guest.Send("wait 3.5", "click btnMultiplayer", "wait 1.5", "click btnSearchLobby", "wait 1", "click btnLobby(Clone)", "wait 1");
			guest.Show();
		}
		return players;
	}

	[Fact]
	public void LobbiesAreListedCreatedJoinedLeftAndClosed()
	{
		using (var server = new Server())
		{
			Player[] p = InLobby("Alice");
			using (Player alice = p[0])
			using (var bob = new Player("Bob", 1))
			{
				bob.Send("wait 3.5", "click btnMultiplayer", "wait 1.5", "click btnSearchLobby", "wait 1");
				Assert.Equal("Name: Lobbyname 1/5", Text(bob.Show(), "SearchLobby/btnLobby(Clone)/Text"));
				// The guest clicks the lobby by its button text.
				bob.Send("click Name: Lobbyname 1/5", "wait 1");
				Assert.Equal("WAITING TILL THE GAME STARTS", Text(bob.Show(), "InLobby/txt_lobbyinfo"));
				// The text holds a literal backslash-n, not a line break.
				Assert.Equal("This is your lobby\\nConnections: 2/5", Text(alice.Show(), "InLobbyAsHost/txt_lobbyinfo"));
				bob.Send("click btnLeaveLobby", "wait 1");
				Assert.Equal("Search a lobby", Text(bob.Show(), "JoinOrHost/btnSearchLobby/Text"));
				Assert.Equal("This is your lobby\\nConnections: 1/5", Text(alice.Show(), "InLobbyAsHost/txt_lobbyinfo"));
				bob.Send("click btnSearchLobby", "wait 1", "click btnLobby(Clone)", "wait 1");
				bob.Show();
				// The guest is frozen while the host closes the lobby, and handles the closing on
				// resume.
				bob.Pause(true);
				alice.Send("wait 0.5", "click btnCloseLobby", "wait 1.5");
				Assert.Equal("Search a lobby", Text(alice.Show(), "JoinOrHost/btnSearchLobby/Text"));
				bob.Pause(false);
				bob.Send("wait 0.5");
				List<string> back = bob.Show();
				Assert.Equal("Play", Text(back, "pnlMain/btnPlay/Text"));
				Assert.DoesNotContain(back, l => l.StartsWith("sprite Plane"));
				Assert.Contains("Lobby Terminated!", bob.output);
				bob.Send("click btnMultiplayer", "wait 1.5", "click btnLeaveLobby", "click btnSearchLobby", "wait 1");
				// Once the lobby is closed, a fresh search lists nothing.
				Assert.Null(Text(bob.Show(), "btnLobby(Clone)/Text"));
			}
		}
	}

	[Fact]
	public void ChatReachesEveryoneInTheLobbyButAnEmptyMessageIsNotSent()
	{
		using (var server = new Server())
		{
			Player[] p = InLobby("Alice", "Bob");
			using (Player alice = p[0])
			using (Player bob = p[1])
			{
				// The first Send goes out with an empty field, so nothing is posted.
				bob.Send("click btnSend", "type inp_chat hi alice", "click btnSend", "wait 0.5");
				bob.Show();
				// Return sends the message. The second Return, with the field now empty, sends
				// nothing, so the chat holds just two lines.
				alice.Send("type inp_chat hello bob", "key Return", "wait 0.5", "key Return", "wait 0.5");
				bob.Send("wait 0.5");
				Assert.Equal("CHAT: \\nBob: hi alice\\nAlice: hello bob\\n", Text(alice.Show(), "InLobbyAsHost/txt_chat"));
				Assert.Equal("CHAT: \\nBob: hi alice\\nAlice: hello bob\\n", Text(bob.Show(), "InLobby/txt_chat"));
				alice.Pause(true);
				bob.Send("type inp_chat one", "click btnSend", "type inp_chat two", "click btnSend", "wait 0.5");
				bob.Show();
				alice.Pause(false);
				alice.Send("wait 0.5");
				// Two messages sent while the host was frozen arrive, in order, after it resumes.
				Assert.EndsWith("Bob: one\\nBob: two\\n", Text(alice.Show(), "InLobbyAsHost/txt_chat"));
			}
		}
	}

	[Fact]
	public void EachPlayerSeesTheOthersPlaneMoveInTheLobby()
	{
		using (var server = new Server())
		{
			Player[] p = InLobby("Alice", "Bob");
			using (Player alice = p[0])
			using (Player bob = p[1])
			{
				alice.Send("pointer 140 100", "wait 1", "pointer up");
				bob.Send("pointer 100 60", "wait 1", "pointer up", "wait 2");
				alice.Send("wait 2");
				// Index 0 finds the host's plane and index 1 the guest's, each read from the other
				// client's screen.
				float[] aliceSeenByBob = Position(bob.Show(), 0), bobSeenByAlice = Position(alice.Show(), 1);
				Assert.InRange(aliceSeenByBob[0], 4f, 5f);
				Assert.InRange(bobSeenByAlice[1], -5f, -4f);
			}
		}
	}

	[Fact]
	public void TheOwnerStartsARaceThatBothFlyToTheScoreBoard()
	{
		using (var server = new Server())
		{
			Player[] p = InLobby("Alice", "Bob");
			using (Player alice = p[0])
			using (Player bob = p[1])
			{
				alice.Send("click btnStartGame", "wait 3");
				bob.Send("wait 3");
				List<string> countdown = bob.Show();
				Assert.Equal("0/3", Text(countdown, "txtCheckpoint"));
				// The three-second wait lands during the countdown, before flying starts.
				Assert.Equal("3", Text(countdown, "pnlCountdown/number3"));
				// Both clients fly at once on separate tasks, each until its own score board shows
				// a place.
				var flights = new[] { Task.Run(() => alice.Fly(0, s => Text(s, "pnlEndScreen/pnlScoreRow(Clone)/txt_Place") != null)), Task.Run(() => bob.Fly(1, s => Text(s, "pnlEndScreen/pnlScoreRow(Clone)/txt_Place") != null)) };
				Task.WaitAll(flights);
				foreach (List<string> board in flights.Select(f => f.Result))
				{
					// Cutting each line at its last slash leaves text such as "txt_Place = 1.".
					List<string> rows = board.Where(l => l.Contains("pnlScoreRow(Clone)/txt_")).Select(l => l.Substring(l.LastIndexOf('/') + 1)).ToList();
					// Two players times four fields (place, name, score, time) gives 8 rows.
					Assert.Equal(8, rows.Count);
					Assert.Equal(new[] { "txt_Place = 1.", "txt_Place = 2." }, rows.Where(r => r.StartsWith("txt_Place")));
					// The offset 17 skips "txt_PlayerName = ". The names are sorted because the
					// finishing order is unknown.
					Assert.Equal(new[] { "Alice", "Bob" }, rows.Where(r => r.StartsWith("txt_PlayerName")).Select(r => r.Substring(17)).OrderBy(n => n));
					// Offset 12 skips "txt_Score = ", and 11 skips "txt_Time = " on the next line.
					Assert.All(rows.Where(r => r.StartsWith("txt_Score")), r => Assert.InRange(int.Parse(r.Substring(12)), 1000, 2300));
					Assert.All(rows.Where(r => r.StartsWith("txt_Time")), r => Assert.InRange(float.Parse(r.Substring(11)), 0.5f, 60));
				}
				Assert.Contains("Game 1 ended", server.Stop());
			}
		}
	}

	[Fact]
	public void TheScoreBoardShowsTheTopFourOrTheTopThreeAndTheOwnRow()
	{
		using (var server = new Server("1"))
		{
			Player[] p = InLobby("Ann", "Ben", "Cas", "Dirk", "Eva");
			try
			{
				p[0].Send("click btnStartGame", "wait 42");
				foreach (Player player in p.Skip(1)) player.Send("wait 42");
				// Keeps the last two characters of each place line, such as "1.".
				string Places(Player player) => string.Join(" ", player.Show().Where(l => l.Contains("txt_Place")).Select(l => l.Substring(l.Length - 2)));
				Assert.Equal("1. 2. 3. 4.", Places(p[0]));
				// The fifth player sees the top three and then its own fifth row.
				Assert.Equal("1. 2. 3. 5.", Places(p[4]));
				Assert.EndsWith("txt_PlayerName = Eva", p[4].Show().Last(l => l.Contains("txt_PlayerName")));
			}
			finally { foreach (Player player in p) player.Dispose(); }
		}
	}

	[Fact]
	public void PlayAndClosingTheWelcomeScreenJoinThePresentationLobby()
	{
		using (var server = new Server())
		using (var host = new Player("Host"))
		{
			// The host creates the presentation lobby directly through a method call rather than
			// through the menus.
			host.Send("wait 3.5", "call Client SendSocketCreateLobby Gamification Presentation", "wait 0.5");
			host.Show();
			using (var bob = new Player("Bob", 1))
			using (var carol = new Player(firstRun: true))
			{
				// With that lobby open, Play joins it instead of starting a race.
				bob.Send("wait 3.5", "click btnPlay", "wait 2");
				Assert.Equal("WAITING TILL THE GAME STARTS", Text(bob.Show(), Lobby + "InLobby/txt_lobbyinfo"));
				carol.Send("wait 3.5", "type inp_PlayerName Carol", "wait 0.1", "click btnApply", "click btnClose", "wait 2");
				Assert.Equal("WAITING TILL THE GAME STARTS", Text(carol.Show(), Lobby + "InLobby/txt_lobbyinfo"));
				// The array is built before Concat, so End has already run and Last is its joined
				// log of everything the host printed.
				Assert.Contains("Gamification Presentation 3/5", host.output.Concat(new[] { host.End("wait 0.5") }).Last());
			}
		}
	}

	[Fact]
	public void WhenTheServerQuitsEveryClientGoesBackToTheMultiplayerMenu()
	{
		// The server is not in a using block because the test stops it partway through.
		var server = new Server();
		Player[] p = InLobby("Alice", "Bob");
		using (Player alice = p[0])
		using (Player bob = p[1])
		{
			// Stop returns the server's log, including its disconnect line.
			Assert.Contains(" clients disconnected.", server.Stop());
			alice.Send("wait 1");
			bob.Send("wait 1");
			foreach (Player player in p)
			{
				List<string> screen = player.Show();
				Assert.Equal("Search a lobby", Text(screen, "JoinOrHost/btnSearchLobby/Text"));
				Assert.DoesNotContain(screen, l => l.StartsWith("sprite Plane"));
				Assert.Contains("Lost connection to Server!", player.output);
			}
		}
	}
}

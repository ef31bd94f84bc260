using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>A program run as the player runs it: commands on standard input, the screen read from what `show` prints.</summary>
public class Proc : IDisposable
{
	protected Process process;
	readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
	public readonly List<string> output = new List<string>();

	protected Proc(string exe, string args, string dir)
	{
		// The exe is found next to the test assembly. The working folder is the player's own,
		// where playerprefs.txt is written.
		process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + args)
		{ WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false });
		// A background thread does the reading, so a blocked ReadLine never keeps the test run
		// alive. CompleteAdding makes TryTake return false at once when output ends, instead of
		// after a minute.
		new Thread(() => { string line; while ((line = process.StandardOutput.ReadLine()) != null) _lines.Add(line); _lines.CompleteAdding(); }) { IsBackground = true }.Start();
	}

	/// <summary>
	/// Flush so the commands reach the program now, not when the buffer fills.
	/// </summary>
	public void Send(params string[] commands) { foreach (string c in commands) process.StandardInput.WriteLine(c); process.StandardInput.Flush(); }

	/// <summary>Reads output until a line that starts with the text; false when the program ends or a minute goes by first.</summary>
	public bool ReadUntil(string start, List<string> into = null)
	{
		string line;
		// The minute is a limit per line, not for the whole read.
		while (_lines.TryTake(out line, 60000))
		{
			lock (output) output.Add(line);
			into?.Add(line);
			// The matching line is itself kept, both in output and in `into`.
			if (line.StartsWith(start)) return true;
		}
		return false;
	}

	/// <summary>Ends the program (by the input it reads) and returns all it printed.</summary>
	public string End(string command)
	{
		Send(command);
		// Closing standard input lets the program see the end of its commands.
		process.StandardInput.Close();
		while (ReadUntil("\u0000")) { }
		process.WaitForExit(30000);
		return string.Join("\n", output);
	}

	/// <summary>Stops the program (true) or lets it run on (false), as a long frame does: what arrives meanwhile is read in its next frame.</summary>
	public void Pause(bool paused) { Process.Start("kill", (paused ? "-STOP " : "-CONT ") + process.Id).WaitForExit(); }

	/// <summary>
	/// HasExited and Kill throw InvalidOperationException when the process is already gone, so that
	/// case is ignored.
	/// </summary>
	public void Dispose() { try { if (!process.HasExited) process.Kill(); } catch (InvalidOperationException) { } }
}

public class Player : Proc
{
	public readonly string dir;

	/// <summary>Starts Example.exe in a folder of its own; prefs are PlayerPrefs lines "key\tvalue" (a player who had the welcome screen).</summary>
	public Player(string name = "Tester", int plane = 0, string language = "EN", string dir = null, bool firstRun = false)
		: this(dir ?? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"))).FullName, firstRun ? null : "Tutorial\t2\nPlayerName\t" + name + "\nLanguage\t" + language + "\nplaneID\t" + plane + "\n") { }

	Player(string dir, string prefs) : base("Example.exe", "", dir)
	{
		this.dir = dir;
		// With no prefs file the welcome screen appears. A folder reused with firstRun keeps the
		// prefs its earlier run saved.
		if (prefs != null) File.WriteAllText(Path.Combine(dir, "playerprefs.txt"), prefs);
	}

	/// <summary>What `show` prints: path = text lines, images, sprites and animations.</summary>
	public List<string> Show()
	{
		var screen = new List<string>();
		Send("show");
		Assert.True(ReadUntil("=== scene"), "the game ended");
		// Collects the screen lines up to and including "=== end". The scene header is left only
		// in output.
		ReadUntil("=== end", screen);
		return screen;
	}

	public static string Text(List<string> screen, string path)
	{
		// Matches the first line whose path ends with the given suffix, so a short path like
		// "txtTimer" matches any parent. Gives null when no line matches.
		string line = screen.FirstOrDefault(l => l.Split(new[] { " = " }, StringSplitOptions.None)[0].EndsWith(path));
		return line?.Substring(line.IndexOf(" = ") + 3);
	}

	public string Quit() { return End("quit"); }

	/// <summary>The plane's place on the map: x and z of its sprite.</summary>
	public static float[] Position(List<string> screen, int plane)
	{
		Match m = Regex.Match(string.Join("\n", screen), @"sprite Plane" + plane + @"\(Clone\) = \S+ at \(([-\d.]+), [-\d.]+, ([-\d.]+)\)");
		return m.Success ? new[] { float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value) } : null;
	}

	/// <summary>Flies to the destinations that txtDestination names (the player knows the map), until done (by default the end screen) or a minute is up.</summary>
	public List<string> Fly(int plane, Func<List<string>, bool> done = null, object[][] map = null)
	{
		List<string> screen = Show();
		// Ends after 60 s of wall-clock time or when done holds. By default, done means the end
		// panel's txtEnd is shown.
		for (Stopwatch clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 60 && !(done ?? (s => Text(s, "pnlResume/txtEnd") != null))(screen); screen = Show())
		{
			// The first two entries of a map row are names compared with txtDestination. Entries 2
			// and 3 are its x and z.
			object[] place = (map ?? Scenes.Netherlands).FirstOrDefault(p => p.Take(2).Contains(Text(screen, "txtDestination")));
			float[] at = Position(screen, plane);
			// With an unknown destination or no plane on screen, the stick is released and the
			// loop tries again.
			if (place == null || at == null) { Send("pointer up", "wait 0.2"); continue; }
			double dx = (float)place[2] - at[0], dz = (float)place[3] - at[1], d = Math.Sqrt(dx * dx + dz * dz) + 1e-6;
			// Pushes the stick 40 px from its centre toward the destination, with z mapped to
			// screen y. For dx 3 and dz 4, d is 5 and the offset is (24, 32). The 1e-6 keeps d
			// above zero when the plane is on the target.
			Send("pointer " + (int)(Scenes.JoystickPosition.x + 40 * dx / d) + " " + (int)(Scenes.JoystickPosition.y + 40 * dz / d), "wait 0.1");
		}
		Send("pointer up");
		return screen;
	}

	public static int Facing(List<string> screen, string sprite)
	{
		string line = screen.First(l => l.StartsWith("sprite " + sprite + " = "));
		// The facing is the last space-separated token, read as whole degrees.
		return int.Parse(line.Substring(line.LastIndexOf(' ') + 1));
	}
}

/// <summary>The game's server stand-in, as its own process.</summary>
public class Server : Proc
{
	/// <summary>
	/// Fails unless the server prints its port line within a minute.
	/// </summary>
	public Server(string args = "") : base("GameServer.exe", args, AppDomain.CurrentDomain.BaseDirectory) { Assert.True(ReadUntil("Game server on port")); }
	public string Stop() { return End("quit"); }
}

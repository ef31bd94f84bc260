// The start: Unity's player for the game. Builds the scenes, runs frames in real time at 60 a second
// and reads the player's input from standard input, one command a line (see README.md).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
	/// <summary>
	/// Each frame advances the game by exactly 1/60 s whatever the real time, so a script of
	/// commands plays out the same on every run.
	/// </summary>
	const int FramesPerSecond = 60;

	public static void Main()
	{
		Scenes.Register();
		var input = new BlockingCollection<string>();
		// The reader thread passes lines to the main loop and marks the end of input with
		// CompleteAdding. As a background thread it does not keep the process alive while it waits
		// in ReadLine.
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) input.Add(line); input.CompleteAdding(); }) { IsBackground = true }.Start();
		Engine.LoadLevel("Loading");
		Stopwatch clock = Stopwatch.StartNew();
		long frame = 0;
		int busy = 0;
		while (!Engine.quit)
		{
			string line;
			while (busy == 0 && input.TryTake(out line)) busy = Execute(line);
			// End of input stops the loop only after the last command's frames have run.
			if (busy == 0 && input.IsCompleted) break;
			Engine.Frame(1f / FramesPerSecond);
			if (busy > 0) busy--;
			frame++;
			// Deadlines count from the start, not from the last frame, so a late frame is made up
			// by skipping the sleep. Frame 60 is due at 1000 ms, and frame 1 at 16 ms after
			// integer division.
			long ahead = frame * 1000 / FramesPerSecond - clock.ElapsedMilliseconds;
			if (ahead > 0) Thread.Sleep((int)ahead);
		}
		Console.WriteLine("Quit.");
	}

	/// <summary>Runs one command; returns the frames it takes before the next one.</summary>
	static int Execute(string line)
	{
		// A # starts a comment only at the start of the line or after whitespace, so a NAME#N
		// target keeps its index.
		Match comment = Regex.Match(line, @"(^|\s)#");
		// This gives at most three words: the command, its first argument and the rest of the
		// line. For example, "type inp_chat hello world" gives words[2] = "hello world".
		string[] words = (comment.Success ? line.Substring(0, comment.Index) : line).Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return 0;
		string rest = words.Length > 1 ? string.Join(" ", words.Skip(1)) : "";
		try
		{
			switch (words[0])
			{
				// Seconds become frames, rounded and never fewer than one: "wait 0.5" gives 30 and
				// "wait 0" gives 1. The invariant culture reads the decimal point the same under
				// any system locale.
				case "wait": return Math.Max(1, (int)Math.Round(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture) * FramesPerSecond));
				case "show": Show(); return 0;
				case "quit": Engine.quit = true; return 0;
				case "key": Engine.keyDown = (KeyCode)Enum.Parse(typeof(KeyCode), rest); return 1;
				case "pointer":
					// Anything but "up" presses at the given x and y. "pointer up" releases and
					// leaves the position as it was.
					Engine.mouseDown = rest != "up";
					if (Engine.mouseDown) Engine.mousePosition = new Vector3(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture), 0);
					return 1;
				case "click":
					Button button = Target(rest).GetComponent<Button>();
					// A disabled or non-interactable button is reported rather than clicked, and
					// the command still takes its frame.
					if (button.enabled && button.interactable) button.onClick.Invoke();
					else Console.WriteLine("click " + rest + ": the button does not respond");
					return 1;
				case "hold": case "unhold": Target(rest).GetComponent<Selectable>().held = words[0] == "hold"; return 1;
				// Without text the field is emptied.
				case "type": Target(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : ""; return 1;
				// The last word group holds the method name and, after its first space, one
				// argument string. Without an argument, null is passed.
				case "call": Call(Target(words[1]), words[2].Split(' ')[0], words[2].Contains(' ') ? words[2].Substring(words[2].IndexOf(' ') + 1) : null); return 1;
			}
			Console.WriteLine("unknown command: " + line);
		}
		catch (Exception e) { Console.WriteLine(line + ": " + e.Message); }
		return 0;
	}

	/// <summary>The active object of that name (the newest, as GameObject.Find), or the active button with that label;
	/// NAME#N takes the N-th of them in the order they were made.</summary>
	static GameObject Target(string name)
	{
		int n = 0, hash = name.LastIndexOf('#');
		// A # at position 0 belongs to the name, and a non-numeric suffix keeps the whole name. In
		// that case TryParse leaves n at 0.
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
		// An object matches by its own name or, for a button, by the text of its child named Text.
		var found = Engine.Roots().SelectMany(r => r.transform.Tree()).Select(t => t.gameObject).Where(g => g.activeInHierarchy
			&& (g.name == name || (g.GetComponent<Button>() != null && g.transform.FindChild("Text") != null && g.transform.FindChild("Text").GetComponent<Text>()?.text == name))).ToList();
		if (found.Count == 0) throw new Exception("no active object " + name);
		// An N past the count throws, and Execute reports it. Without N, GameObject.Find's choice
		// wins; a match by label alone falls back to the first one found.
		return n > 0 ? found[n - 1] : GameObject.Find(name) ?? found[0];
	}

	static void Call(GameObject target, string method, string arg)
	{
		// Components are tried in order, and the first with the method wins. An overloaded name
		// makes GetMethod throw AmbiguousMatchException.
		foreach (Component c in target.GetComponents<Component>())
		{
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			// The one argument goes to every parameter. It is parsed as int or float where the
			// parameter needs that and passed as a string otherwise; without an argument each
			// parameter takes its default, or null.
			object[] args = ps.Select(p => arg == null ? (p.HasDefaultValue ? p.DefaultValue : null) : p.ParameterType == typeof(int) ? int.Parse(arg) : p.ParameterType == typeof(float) ? float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture) : (object)arg).ToArray();
			m.Invoke(c, args);
			return;
		}
		throw new Exception(target.name + " has no method " + method);
	}

	/// <summary>The UI is drawn under a canvas, and the screen holds it from -400 to 400 across and -300 to 300 up; the world's sprites show wherever the camera is.</summary>
	static bool OnScreen(Transform t) { return !(t is RectTransform) || (t.root.GetComponent<CanvasScaler>() != null && Math.Abs(t.position.x) <= 400 && Math.Abs(t.position.y) <= 300); }

	/// <summary>
	/// For example "Canvas/ScrollContent/pnlMain/btnPlay".
	/// </summary>
	static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

	/// <summary>Prints the screen: the scene, the texts, the input fields, the images and sprites, the playing animations.</summary>
	static void Show()
	{
		Console.WriteLine("=== scene " + Application.loadedLevelName);
		// Only active objects inside the screen area are listed; objects without a RectTransform
		// always pass.
		foreach (Transform t in Engine.Roots().SelectMany(r => r.transform.Tree()).Where(t => t.gameObject.activeInHierarchy && OnScreen(t)))
		{
			GameObject g = t.gameObject;
			InputField field = g.GetComponent<InputField>();
			if (field != null) Console.WriteLine("input " + Path(t) + " = " + field.text);
			Text text = g.GetComponent<Text>();
			// Disabled, empty or fully transparent texts are left out. Newlines are escaped so
			// each entry stays on one line.
			if (text != null && text.enabled && text.text != "" && text.color.a > 0) Console.WriteLine(Path(t) + " = " + text.text.Replace("\n", "\\n"));
			Image image = g.GetComponent<Image>();
			if (image != null && image.sprite != null) Console.WriteLine("image " + Path(t) + " = " + image.sprite.name);
			SpriteRenderer sprite = g.GetComponent<SpriteRenderer>();
			// Facing is the rotation about y in whole degrees.
			if (sprite != null && sprite.sprite != null && sprite.color.a > 0) Console.WriteLine("sprite " + Path(t) + " = " + sprite.sprite.name + " at " + t.position + " facing " + Mathf.RoundToInt(t.rotation.eulerAngles.y));
			Animation animation = g.GetComponent<Animation>();
			if (animation != null && animation.isPlaying) Console.WriteLine("animation " + Path(t) + " plays " + animation.playing);
		}
		Console.WriteLine("=== end");
	}
}

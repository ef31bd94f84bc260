// Stand-in for the Unity engine: time, input, saved preferences, the application, resources and blank art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public enum KeyCode { None, Return, Escape }

	public static class Input
	{
		public static Vector3 mousePosition { get { return Engine.mousePosition; } }
		/// <summary>
		/// Only button 0 is ever reported as held in this stub, while Unity also reports the right
		/// and middle buttons for 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && Engine.mouseDown; }
		public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && Engine.keyDown == key; }
	}

	/// <summary>Unity's defaults (0, ""), kept in a file so that a second run remembers them.</summary>
	public static class PlayerPrefs
	{
		public static string path = "playerprefs.txt";
		static Dictionary<string, string> _values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, string>();
					if (File.Exists(path))
						foreach (string line in File.ReadAllLines(path))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) _values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
				}
				return _values;
			}
		}
		static void Set(string key, string value)
		{
			Values[key] = value;
			File.WriteAllLines(path, Values.Select(p => p.Key + "\t" + p.Value).ToArray());
		}
		public static int GetInt(string key) { string v; int i; return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : 0; }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static string GetString(string key) { string v; return Values.TryGetValue(key, out v) ? v : ""; }
		/// <summary>
		/// Newlines become spaces in this stub, unlike Unity, which stores the string as given.
		/// </summary>
		public static void SetString(string key, string value) { Set(key, value.Replace("\n", " ")); }
	}

	public static class Application
	{
		public static string loadedLevelName { get { return Engine.scene; } }
		public static void LoadLevel(string name) { Engine.pendingScene = name; }
		public static void Quit() { Engine.quit = true; }
		/// <summary>
		/// This stub only prints the address, where Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class Resources
	{
		public static Object[] LoadAll(string path, Type systemTypeInstance) { return Engine.Resources(path, systemTypeInstance); }
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// This stub takes the first enabled camera on an active object, whereas Unity picks the
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return Engine.all.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); } }
	}

	/// <summary>Blank art: a sprite is only its name.</summary>
	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	/// <summary>Blank animation: records the clip that plays.</summary>
	public class Animation : Behaviour
	{
		public string clip = "default";
		public string playing;
		public bool playAutomatically = true;
		public bool isPlaying { get { return playing != null; } }
		public bool Play() { return Play(clip); }
		public bool Play(string animation) { playing = animation; return true; }
		public void Stop() { playing = null; }
		public void Rewind() { }
	}

	public class ParticleSystem : Component
	{
		public bool isPaused;
		public void Pause() { isPaused = true; }
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
}

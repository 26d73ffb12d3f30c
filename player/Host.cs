using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The host: starts the stand-in runtime on SplashScene and runs typed commands, 60 frames a second.
/// Execute returns what a command printed (log lines and its own answer).
/// </summary>
public class Host
{
	/// <summary>Scene name -> root script type name (looked up in the game assembly by name).</summary>
	static readonly Dictionary<string, string> Scenes = new Dictionary<string, string>
	{
		["SplashScene"] = "SplashScene", ["CutScene"] = "CutScene", ["MainMenuScene"] = "MainMenuScene", ["MapScene"] = "WorldMapManager",
		["InteriorScene"] = "InteriorScene", ["MatchThreeScene"] = "MatchThreeScene", ["WhackScene"] = "WhackScene",
		["WhackPatternScene"] = "WhackPatternScene", ["StoneDefenseScene"] = "StoneDefenseScene", ["RailDefenseScene"] = "RailDefenseScene",
		["PuzzleScene"] = "PuzzleScene", ["HelpScene"] = "HelpScene", ["AchievementsScene"] = "AchievementsScene",
		["EndSurveyScene"] = "EndSurveyScene", ["BaseScene"] = "BaseScene", ["StressTestScene"] = "StressTestScene",
		["TestCharacterScene"] = "TestCharacterScene", ["TestJohnny"] = "TestJohnny", ["Flush"] = "Flush",
	};

	public static readonly Assembly Game = Assembly.Load("Game");
	readonly StringBuilder _output = new StringBuilder();
	/// <summary>Also receives every printed line as it comes (the program sets it to the console).</summary>
	public Action<string> Echo;
	public bool Quit => Runtime.QuitRequested;

	public Host(int? seed = null, Action<string> echo = null)
	{
		Echo = echo;
		ResetGameStatics();
		Runtime.Reset();
		Runtime.LogSink = Print;
		Runtime.SceneResolver = name => Scenes.TryGetValue(name, out string type) ? Game.GetType(type) : null;
		if (seed.HasValue) UnityEngine.Random.seed = seed.Value;
		Application.LoadLevel("SplashScene");
		Runtime.Frame();
	}

	/// <summary>Every start is a new program: the game's static fields go back to their first values.</summary>
	static void ResetGameStatics()
	{
		foreach (Type t in Game.GetTypes().Where(t => !t.ContainsGenericParameters))
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			// ConstructorInfo.Invoke does not run a type initializer a second time; a call from IL does.
			if (t.TypeInitializer != null)
			{
				System.Reflection.Emit.DynamicMethod cctor = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
				System.Reflection.Emit.ILGenerator il = cctor.GetILGenerator();
				il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
				il.Emit(System.Reflection.Emit.OpCodes.Ret);
				cctor.Invoke(null, null);
			}
		}
	}

	void Print(string line)
	{
		_output.AppendLine(line);
		Echo?.Invoke(line);
	}

	public void Frames(int count)
	{
		for (int i = 0; i < count && !Quit; i++) Runtime.Frame();
	}

	/// <summary>Runs one command line and returns what was printed since the last call (the start's lines come with the first).</summary>
	public string Execute(string line)
	{
		string[] p = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = p.Length > 1 ? p[1] : "";
		try { Run(p.Length == 0 ? "" : p[0].ToLowerInvariant(), arg, line); }
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Print("Bad arguments: " + line); }
		string printed = _output.ToString();
		_output.Clear();
		return printed;
	}

	void Run(string command, string arg, string line)
	{
		switch (command)
		{
			case "": case "#": break;
			case "click": Mouse(arg, 0, true); Frames(1); Mouse(arg, 0, false); Frames(1); break;
			case "down": Mouse(arg, 0, true); Frames(1); break;
			case "up": Mouse(arg, 0, false); Frames(1); break;
			case "move": Mouse(arg, 0, null); Frames(1); break;
			case "key":
				if (!Enum.TryParse(arg.Trim(), true, out KeyCode key)) { Print("Unknown key: " + arg); break; }
				Input.FeedKey(key, true); Frames(1); Input.FeedKey(key, false); Frames(1);
				break;
			case "type":
				foreach (char c in arg)
				{
					KeyCode k = char.IsLetter(c) ? (KeyCode)char.ToLowerInvariant(c) : char.IsDigit(c) ? KeyCode.Alpha0 + (c - '0') : c == ' ' ? KeyCode.Space : KeyCode.None;
					Input.FeedText(c.ToString());
					if (k != KeyCode.None) Input.FeedKey(k, true);
					Frames(1);
					if (k != KeyCode.None) Input.FeedKey(k, false);
					Frames(1);
				}
				break;
			case "wait": Frames((int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) * 60f)); break;
			case "scene": Print(Application.loadedLevelName); break;
			case "load": Application.LoadLevel(arg.Trim()); Frames(1); break;
			case "show": foreach (string s in Show()) Print(s); break;
			case "quit": Application.Quit(); break;
			default: if (!line.TrimStart().StartsWith("#")) Print("Unknown command: " + line); break;
		}
	}

	static void Mouse(string arg, int button, bool? pressed)
	{
		string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		Input.FeedMousePosition(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
		if (pressed.HasValue) Input.FeedMouseButton(button, pressed.Value);
	}

	/// <summary>Every active object that draws, back to front: name, screen position, sprite or text, alpha.</summary>
	public static List<string> Show()
	{
		List<(float z, string line)> lines = new List<(float, string)>();
		foreach (GameObject go in Runtime.LiveObjects())
		{
			if (go.renderer == null || !go.renderer.enabled) continue;
			Transform t = go.transform;
			while (t != null && t.gameObject.active) t = t.parent;
			if (t != null) continue;
			Vector3 w = go.transform.position;
			string pos = $"({Math.Round(w.x * 384 + Screen.width / 2f)}, {Math.Round(w.y * 384 + Screen.height / 2f)})";
			tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
			tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
			if (sprite != null && sprite.collection != null)
				lines.Add((w.z, $"{go.name} {pos} sprite={sprite.GetCurrentSpriteDef()?.name ?? "#" + sprite.spriteId} alpha={sprite.color.a.ToString("0.##", CultureInfo.InvariantCulture)}"));
			else if (text != null)
				lines.Add((w.z, $"{go.name} {pos} text=\"{text.text.Replace("\n", "\\n")}\" alpha={text.color.a.ToString("0.##", CultureInfo.InvariantCulture)}"));
		}
		return lines.OrderByDescending(l => l.z).Select(l => l.line).ToList();
	}
}

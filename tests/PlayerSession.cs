using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Xunit;

// The stand-in engine and the game keep their state in static fields: sessions must run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the real host in this process, as a new program (fresh game state, its own save folder unless one is
/// given), and feeds it the player's typed commands.
/// </summary>
public sealed class PlayerSession : IDisposable
{
	public readonly Host Host;
	public readonly string SaveDir;
	readonly bool _ownSaveDir;

	public PlayerSession(string saveDir = null, int seed = 1)
	{
		// The repository's Resources folder, wherever the test binaries were built.
		if (Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR") == null)
			Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", Path.Combine(SourceDir(), "..", "Resources"));
		_ownSaveDir = saveDir == null;
		SaveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", SaveDir);
		// The test host runs as "dotnet" beside the build's own dotnet processes; name it as the game's
		// executable would be, so the splash's one-copy check counts copies of the game only.
		if (File.Exists("/proc/self/comm")) File.WriteAllText("/proc/self/comm", "Player");
		Host = new Host(seed);
	}

	/// <summary>Runs command lines (one per line) and returns everything printed meanwhile.</summary>
	public string Run(string commands)
	{
		StringBuilder printed = new StringBuilder();
		foreach (string line in commands.Split('\n')) printed.Append(Host.Execute(line));
		return printed.ToString();
	}

	/// <summary>Runs 1-second waits until the named scene is loaded (at most maxSeconds); true when it was.</summary>
	public bool WaitForScene(string scene, int maxSeconds)
	{
		for (int i = 0; i < maxSeconds && Scene != scene && !Host.Quit; i++) Run("wait 1");
		return Scene == scene;
	}

	static string SourceDir([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

	public string Scene => Application.loadedLevelName;
	public List<string> Show() => Host.Show();
	/// <summary>Live components of a type, oldest object first.</summary>
	public T[] FindAll<T>() => Runtime.LiveObjects().SelectMany(g => g.GetComponents<T>()).ToArray();
	public T Find<T>() => FindAll<T>().FirstOrDefault();
	/// <summary>Exceptions the game's scripts threw (the engine logs them and goes on).</summary>
	public IReadOnlyList<Exception> Errors => Runtime.Errors;

	public void Dispose()
	{
		if (_ownSaveDir && Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
	}
}

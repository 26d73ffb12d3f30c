using System;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using Xunit.Abstractions;

public class ZombieStationTests
{
	readonly ITestOutputHelper _out;
	public ZombieStationTests(ITestOutputHelper o) { _out = o; }

	[Fact]
	public void Dev()
	{
		using PlayerSession s = new PlayerSession();
		_out.WriteLine(System.Diagnostics.Process.GetCurrentProcess().ProcessName + ": " + string.Join(",", System.Diagnostics.Process.GetProcesses().Select(p => p.ProcessName).Where(n => n.StartsWith("Z") || n == "Player")));
		_out.WriteLine(s.Run("wait 2"));
		_out.WriteLine("quit " + s.Host.Quit + " scene " + s.Scene);
		PlayerDataManager.GetInstance().GetActiveProfile()._gameMode = (GameMode)Enum.Parse(typeof(GameMode), Environment.GetEnvironmentVariable("ZMODE") ?? "NORMAL");
		if (Environment.GetEnvironmentVariable("ZNOTUT") != null) for (int i = 0; i < 60; i++) PlayerDataManager.GetInstance().GetActiveProfile().SaveTutorial(i, 1);
		LevelManager lm = LevelManager.GetInstance();
		lm.SetTown(1); lm._townID = 1; lm.SetLevel(int.Parse(Environment.GetEnvironmentVariable("ZLEVEL") ?? "1"));
		lm.PlayLevel(false);
		string log = s.Run(Environment.GetEnvironmentVariable("ZCMDS").Replace(';', '\n'));
		_out.WriteLine(log);
		foreach (Exception e in s.Errors.Take(5)) _out.WriteLine(e.ToString());
	}
}

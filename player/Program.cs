using System;
using System.Runtime.InteropServices;

/// <summary>The program a user starts: the game on the stand-in engine, driven by commands on standard input.</summary>
public static class Program
{
	[DllImport("libc", SetLastError = true)]
	static extern int prctl(int option, string name, IntPtr a3, IntPtr a4, IntPtr a5);

	public static int Main()
	{
		// Started as "dotnet Player.dll" the process would be named "dotnet"; name it after the program, as its
		// own executable would be, so the game's one-copy check counts copies of the game only.
		if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) prctl(15, "Player", IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
		Host host = new Host(echo: Console.WriteLine);
		string line;
		while (!host.Quit && (line = Console.ReadLine()) != null) host.Execute(line);
		if (!host.Quit) host.Execute("quit");
		return 0;
	}
}

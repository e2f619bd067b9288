// Runs the start program as the player would: a save folder of its own, the player's commands on
// standard input; returns what it printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The assembly attribute runs tests one at a time, since they share GAME_SAVE_DIR and the engine's
/// static state.
/// </summary>
static class Play
{
	public static string NewSave()
	{
		// A new GUID folder for each save, so no two tests share one.
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// a new save of a player who has done the tutorials (an open one holds the wave-end screen), with the given lines
	public static string Tutored(string lines = "")
	{
		string dir = NewSave();
		// AllUser names the one user whose keys follow. Each ';' in lines starts a new line, and
		// Tutorial0 to 6 are set to 1.
		File.WriteAllText(Path.Combine(dir, "PlayerPrefs.txt"), "AllUser\ts\tDefalutSave\n" + lines.Replace(";", "\n") + "\n"
			+ string.Concat(Enumerable.Range(0, 7).Select(i => "DefalutSave_Tutorial" + i + "\ti\t1\n")));
		return dir;
	}

	public static string Run(string commands, string save = null)
	{
		ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
			WorkingDirectory = save ?? NewSave(),
		};
		using (Process p = Process.Start(psi))
		{
			p.StandardInput.Write(commands.Replace(";", "\n"));
			// Closing input tells the program the commands are done, so it exits and ReadToEnd
			// returns.
			p.StandardInput.Close();
			// All output is read before waiting, so a full pipe cannot stall the program.
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}

	// the lines that the last `show` printed
	public static string[] LastShow(string output)
	{
		string[] lines = output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
		int i = Array.FindLastIndex(lines, l => l == "> show");
		// i + 1 skips the echo, and the read stops at the next echoed command. With no show, i is
		// -1 and the lines before the first echo come back.
		return lines.Skip(i + 1).TakeWhile(l => !l.StartsWith("> ")).ToArray();
	}
}

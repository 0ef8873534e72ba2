using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// Runs the start program (example/) as a player would: typed commands on standard input, the printed
/// screen and log on standard output. Each run keeps its saved data in its own file.
/// </summary>
public sealed class Game
{
	public readonly string Prefs = Path.Combine(Path.GetTempPath(), "robofonics-test-" + Guid.NewGuid().ToString("N") + ".txt");

	/// <summary>A run whose saved data starts as the given lines (none: no saved data).</summary>
	public Game(params string[] savedData)
	{
		if (savedData.Length > 0) File.WriteAllLines(Prefs, savedData);
	}

	/// <summary>The printed screens of a run, each starting with its "N Name" scene line.</summary>
	public static string[] Screens(string output)
	{
		return ("\n" + output).Split("\nscene ").Skip(1).ToArray();
	}

	/// <summary>The commands typed the given number of times over.</summary>
	public static string Repeat(string commands, int count)
	{
		return string.Concat(Enumerable.Repeat(commands, count));
	}

	/// <summary>A run on Android whose title screen's licence question was answered with Accept.</summary>
	public static Game Accepted(params string[] savedData)
	{
		Game game = new Game(savedData);
		game.Run("tap Accept", "--platform", "android");
		return game;
	}

	public string Run(string commands, params string[] options)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
		start.ArgumentList.Add("--prefs");
		start.ArgumentList.Add(Prefs);
		foreach (string option in options) start.ArgumentList.Add(option);
		using (Process process = Process.Start(start))
		{
			process.StandardInput.Write(commands.Replace("; ", "\n") + "\n");
			process.StandardInput.Close();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}
}

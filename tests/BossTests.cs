using System.IO;
using Xunit;
using static Game;

/// <summary>
/// Boss levels, failure and skipping, played from the title screen. Tile 12 (scene 32) is a turris boss
/// level, tile 19 (scene 39) a throwing one; the saved data opens them (the tile before is completed).
/// </summary>
public class BossTests
{
	private const string toTile12 = "click play; sec 3; drag 800,300 100,300; sec 2; click 12; sec 8; click play; sec 6; ";
	private const string toTile19 = "click play; sec 3; drag 800,300 100,300; sec 2; drag 800,300 100,300; sec 2; click 19; sec 8; click play; sec 6; ";

	private static string Taps(string robot, int count)
	{
		return Repeat("tap " + robot + "; wait 7; ", count);
	}

	[Fact]
	public void TurrisTakesARobotOverIsTossedDiesFromTheNotesAndTheLevelCompletes()
	{
		// The level was skipped before: completing it for real gives the skip back.
		Game game = new Game("LevelCompleted\tstring\t31,32", "LevelSkippedTap\tstring\t32", "levelskips\tint\t1");
		// Ballbot tapped to its goal makes half the slots proper: the turris walks to it, takes it over and shoots.
		string output = game.Run(toTile12 + Taps("Ballbot", 14) + "sec 5; print; "
			// Grabbed and tossed up, it stops firing and lands on its floor; the notes of the taken-over robot fly at it.
			+ "drag 451,332 451,250; sec 3; " + Repeat("look EnergyBall(Clone); wait 8; ", 5) + Taps("Ballbot", 32) + "sec 4; print; click InvisibleButton; sec 2; "
			+ Taps("Afrobot", 30) + Taps("Babybot", 30) + "sec 10; print");
		string[] screens = output.Split("scene 32");
		Assert.Contains("enemy_healthbar", screens[1]);
		Assert.DoesNotContain("look EnergyBall", screens[1]);
		Assert.Contains("newRobotText", screens[2]);
		Assert.Contains("production_complete", screens[3]);
		string save = File.ReadAllText(game.Prefs);
		Assert.Contains("levelskips\tint\t0", save);
		Assert.Contains("LevelSkippedTap\tstring\t\n", save + "\n");
	}

	[Fact]
	public void ItemsThrownAtTheTurrisKillItAndTheLevelCompletes()
	{
		Game game = new Game("LevelCompleted\tstring\t38");
		// The robots drum their goals; each finished item that stops the belt at its end is flung up past
		// the turris' side. The belt goes on after each pick-up, so the turris takes the 14 hits it needs.
		string throws = Repeat("drag 885,396 838,168; sec 3; ", 14);
		string output = game.Run(toTile19 + Taps("Ballbot", 13) + Taps("Afrobot", 26) + Taps("Babybot", 26)
			+ throws + "sec 2; print; drag Ballbot 416,309; sec 10; print");
		string[] screens = output.Split("scene 39");
		// While the turris lives the level stays below 100%; once it has fallen a nudged robot completes it.
		Assert.DoesNotContain("production_complete", screens[1]);
		Assert.Contains("production_complete", screens[2]);
	}

	[Fact]
	public void ABrokenRobotWithoutBackupEndsTheLevelAndASkipIsCountedInTheSave()
	{
		Game game = new Game("LevelCompleted\tstring\t31");
		string fail = toTile12 + Taps("Ballbot", 14) + "sec 45; print; ";
		string first = game.Run(fail + "click SkipButton; sec 8; click play; sec 6; print");
		Assert.Contains("production_failed", first);
		Assert.Contains("\"3 skips left\"", first);
		Assert.Contains("scene 33 Level13_Song13", first);
		// Started again: the skipped tile is marked, the next one is open and one skip fewer is left.
		string second = game.Run(fail.Replace("click 12;", "print; click 12;"));
		Assert.Contains("skippedBossTextureLevels1", second);
		Assert.Contains("\"2 skips left\"", second);
	}

	[Fact]
	public void SkipsStopAtThreeAndSkippingACompletedLevelCostsNone()
	{
		string failAndSkip = toTile12 + Taps("Ballbot", 14) + "sec 45; print; click SkipButton; sec 8; print";
		Game used = new Game("LevelCompleted\tstring\t31", "levelskips\tint\t3");
		string output = used.Run(failAndSkip);
		Assert.Contains("\"0 skips left\"", output);
		Assert.DoesNotContain("CutScene7", output);
		Game completed = new Game("LevelCompleted\tstring\t31,32", "levelskips\tint\t2");
		output = completed.Run(failAndSkip);
		Assert.Contains("\"1 skip left\"", output);
		Assert.Contains("CutScene7", output);
		Assert.Contains("levelskips\tint\t2", File.ReadAllText(completed.Prefs));

		// The Xperia keypad's Skip (two left from Next) obeys the same count.
		Game keypad = Accepted("LevelCompleted\tstring\t31", "levelskips\tint\t3");
		output = keypad.Run("sec 5; " + Taps("Ballbot", 14) + "sec 45; key LeftArrow; key LeftArrow; key JoystickButton0; sec 8; print",
			"--platform", "android", "--device", "R800i", "--slide", "open", "--scene", "32");
		Assert.Contains("scene 32 Level12_Song12", output);
		Assert.Contains("\"0 skips left\"", output);
		Assert.DoesNotContain("LevelSkipped", File.ReadAllText(keypad.Prefs));
	}

	[Fact]
	public void ABackupRobotTakesOverAndTheLevelGoesOn()
	{
		Game game = new Game("LevelCompleted\tstring\t31");
		// Afrobot, the robot touched last, is taken over and shot to pieces; AfrobotBackup stands in.
		string output = game.Run(toTile12 + Taps("Afrobot", 26) + "sec 10; print; sec 40; print");
		string[] screens = output.Split("scene 32");
		Assert.Contains("enemy_healthbar", screens[1]);
		Assert.DoesNotContain("enemy_healthbar", screens[2]);
		Assert.DoesNotContain("production_failed", screens[2]);
	}
}

using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game;

/// <summary>
/// The play modes of the level-selection rows (listen: tap to the beat; msuc: sleep and wake), crazy and
/// feared robots, the electric special items, the helper, and what a finished level shows.
/// </summary>
public class ModeTests
{
	private const string titleToTile1 = "click play; sec 3; click 1; sec 6; click play; sec 6; click play; sec 4; ";
	private const string placeAll = "drag Afrobot Slot3; drag Babybot Slot2; drag Ballbot Slot1; sec 2; ";

	/// <summary>Saved data with the first seven levels done in both rows, so tiles 2..8 are open.</summary>
	private static readonly string[] unlocked = { "LevelCompleted\tstring\t21,22,23,24,25,26,27", "LevelCompletedTap\tstring\t21,22,23,24,25,26,27" };

	[Fact]
	public void ListenRowCountsTapsOnTheBeatToLevelDone()
	{
		Game game = new Game();
		string output = game.Run(titleToTile1 + placeAll + Repeat("tap Afrobot; wait 4; tap Babybot; wait 4; tap Ballbot; wait 4; ", 5) + "print; "
			+ Repeat("tap Afrobot; wait 4; tap Babybot; wait 4; tap Ballbot; wait 4; ", 25) + "sec 10; print; look GoalMeterLeftPanel5; look EndProduct");
		string[] prints = output.Split("scene 21 ");
		Assert.Contains("Texture enemy_healthbar", prints[prints.Length - 2]);
		Assert.Contains("seconds spent.", prints[prints.Length - 1]);
		Assert.Contains("look GoalMeterLeftPanel5 at (-3.2, 5.0, 2.0) scale (1.0, 1.0, 1.0) material goalSuccess", output);
		Assert.Contains("look EndProduct at (11.0, 0.5, 2.0) scale (1.0, 1.0, 1.0) material productFinished", output);
		string prefs = File.ReadAllText(game.Prefs);
		Assert.Contains("LevelCompleted\tstring\t21\n", prefs);
		Assert.Matches("s21\tint\t[1-3]", prefs);
		Assert.DoesNotContain("LevelCompletedTap", prefs);
	}

	[Fact]
	public void MsucRowWakesSleepingRobotsOnTheBeatToLevelDone()
	{
		Game game = new Game();
		string output = game.Run("click play; sec 3; click changeGameModeIcon; sec 2; print; " + titleToTile1.Substring("click play; sec 3; ".Length)
			+ placeAll + "look SleepingZ(Clone); look AfrobotSkin; " + Repeat("tap Afrobot; wait 6; tap Babybot; wait 6; tap Ballbot; wait 6; ", 40) + "sec 10; print; look SuccessNote(Clone); look AfrobotSkin");
		Assert.Contains("Texture levels2Logo", output);
		// Placed robots fall asleep: grey, with Zs over them; awake they are white again.
		Assert.Contains("scale (0.6, 0.6, 0.6) material SleepingZ", output);
		MatchCollection skins = Regex.Matches(output, "look AfrobotSkin .*");
		Assert.Contains("colour RGBA(0.500, 0.500, 0.500", skins[0].Value);
		Assert.Contains("colour RGBA(1.000, 1.000, 1.000", skins[1].Value);
		Assert.Equal(3, Regex.Matches(output, "look SuccessNote\\(Clone\\)").Count);
		Assert.Contains("seconds spent.", output);
		string prefs = File.ReadAllText(game.Prefs);
		Assert.Contains("LevelCompletedTap\tstring\t21\n", prefs);
		Assert.Matches("s21tap\tint\t[0-3]", prefs);
		Assert.DoesNotContain("LevelCompleted\t", prefs);
	}

	[Fact]
	public void IncompatibleNeighboursFearAndQuickTapsDriveARobotCrazy()
	{
		string output = new Game(unlocked).Run("click play; sec 3; click 2; sec 5; drag Afrobot Slot2; drag Ballbot Slot1; sec 2; print; "
			+ "drag Afrobot Slot3; sec 2; print; " + Repeat("tap Afrobot; wait 3; ", 8) + "print");
		string[] prints = output.Split("scene 22 ");
		Assert.Contains("These robots don't get along", prints[1]);
		Assert.DoesNotContain("These robots don't get along", prints[2]);
		Assert.Contains("Too many taps drove this robot crazy", prints[3]);
	}

	[Fact]
	public void TouchedElectricItemElectrifiesARobotThatWinsInListenModeAndBreaksElsewhere()
	{
		// Listen row, tile 8: after enough proper hits an electric item shows at the last tapped robot's slot. Taps on
		// the step between its beats ("o-", "-o") are good hits that never reach the robot's goal, so after the 30th
		// each may spawn the item; then the rest play on to the goal.
		Game listen = new Game(unlocked);
		string output = listen.Run("click play; sec 3; click 8; sec 5; " + placeAll + "wait 37; "
			+ Repeat(Repeat("tap Afrobot; wait 13; ", 3) + Repeat("tap Babybot; wait 13; ", 3) + "wait 3; tap ElectricPowerItem(Clone); look GlobalLight; ", 10)
			+ Repeat("tap Afrobot; wait 8; tap Babybot; wait 8; tap Ballbot; wait 8; ", 14) + "look Lightning2(Clone)");
		Assert.Matches("look GlobalLight .* intensity (0.6|2|3)", output);
		Assert.Contains("look Lightning2(Clone)", output);
		Assert.Contains("LevelCompleted\tstring\t21,22,23,24,25,26,27,28", File.ReadAllText(listen.Prefs));

		// Started on its own the level plays the mood puzzle: the belt's electric item breaks the robot it reaches.
		string puzzle = new Game(unlocked).Run("sec 5; look RoboPowerMeterPanel1; " + placeAll
			+ Repeat("tap 411,396; look GlobalLight; look ElectricItem; wait 6; ", 60) + "look Wrench(Clone)", "--scene", "28");
		Assert.Matches("look RoboPowerMeterPanel1 .* material powerEmpty", puzzle);
		// The electric item's colour pulses.
		Assert.True(Regex.Matches(puzzle, "look ElectricItem .* colour (.*)").Select(look => look.Groups[1].Value).Distinct().Count() > 2);
		Assert.Matches("look GlobalLight .* intensity (0.6|2|3)", puzzle);
		Assert.Contains("look Wrench(Clone) at (-1.0,", puzzle);
	}

	[Fact]
	public void HelperPlaysTheWinningPatternsForSixteenBeatsOrUntilTouchedAgain()
	{
		string blink = "colour RGBA(0.400, 1.000, 0.400";
		string output = new Game().Run(titleToTile1 + "tap HelperBot; look HelperBot; " + Repeat("look Slot3; wait 5; ", 12) + "print; tap HelperBot; sec 1; look HelperBot; "
			+ Repeat("look Slot2; wait 5; ", 20) + "tap HelperBot; sec 15; look HelperBot; drag Afrobot Slot3; " + Repeat("tap Afrobot; wait 3; ", 8) + "print");
		string[] halves = output.Split("scene 21 ");
		Assert.Contains("look HelperBot at (-4.0, 3.0, 0.8) scale (1.0, 1.0, 1.0) material HelperBot colour RGBA(1.000, 1.000, 1.000", halves[0]);
		Assert.Contains("look Slot3 at (1.0, 1.2, 0.8) scale (1.0, 1.0, 1.0) material Slot3 " + blink, halves[0]);
		// Touched again, then started once more and left to stop on its own.
		Assert.Equal(2, halves[1].Split("material HelperBot colour RGBA(0.000, 0.000, 1.000").Length - 1);
		Assert.DoesNotContain(blink, halves[1]);
		// On the tutorial level quick taps never drive a robot crazy.
		Assert.DoesNotContain("crazy", halves[2]);
	}
}

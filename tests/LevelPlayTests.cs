using System;
using System.IO;
using System.Linq;
using Xunit;
using static Game;

/// <summary>
/// Level selection, the loading screen, playing a level, the level-done and pause menus, saved
/// progress and the level editor aid, each played from the start program with typed commands.
/// </summary>
public class LevelPlayTests
{
	private const string toLevel1 = "click play; sec 3; click 1; sec 6; click play; sec 6; click play; sec 4; ";

	private static int Count(string screen, string text)
	{
		return screen.Split(new[] { text }, StringSplitOptions.None).Length - 1;
	}

	private static string Taps(string robot, int count, int wait)
	{
		return Repeat("tap " + robot + "; wait " + wait + "; ", count);
	}

	[Fact]
	public void Level1_IsPlayedToItsEnd_NextLoadsLevel2_AndTheProgressLastsToTheNextRun()
	{
		Game game = new Game();
		// Ballbot dropped off the slots goes back to the menu; Babybot dropped on Afrobot's wrong slot
		// swaps with it, so both stand in their winning slots; Ballbot is then taken from the menu's
		// first place. Taps on the beat bring each robot to its winning mood.
		string output = game.Run(toLevel1 + "drag Ballbot 480,150; drag Afrobot Slot2; wait 2; print; "
			+ "drag Babybot Slot3; drag Babybot Slot2; drag 97,563 Slot1; "
			+ Taps("Afrobot", 35, 2) + Taps("Babybot", 35, 2) + Taps("Ballbot", 35, 2)
			+ "sec 10; print; click FreestyleButton; sec 4; print");
		string[] screens = Screens(output);
		Assert.Equal(3, screens.Length);
		// The drag hint closed once Afrobot stood in a slot, and the tap hint follows it.
		Assert.Contains("\"Tap the robot on its beat", screens[0]);
		Assert.StartsWith("21 Level1_Song1", screens[1]);
		Assert.Equal(3, Count(screens[1], "Texture star_full"));
		Assert.Contains("Button FreestyleButton", screens[1]);
		Assert.StartsWith("22 Level2_Song2", screens[2]);
		string prefs = File.ReadAllText(game.Prefs);
		Assert.Contains("LevelCompleted\tstring\t21\n", prefs);
		Assert.Contains("s21\tint\t3\n", prefs);

		// The next run: level 1 shows its stars and tile 2 is open in its row; the other row has its own.
		screens = Screens(game.Run("click play; sec 3; print; click changeGameModeIcon; sec 3; print"));
		Assert.Equal(3, Count(screens[0], "Texture star_full"));
		Assert.Contains("Button InvisibleButton (283,48 168x168)", screens[0]);
		Assert.Contains("Texture padlockTexture (534,65", screens[0]);
		Assert.Contains("Texture levels2Logo", screens[1]);
		Assert.Equal(0, Count(screens[1], "Texture star_full"));
		Assert.Contains("Texture padlockTexture (308,65", screens[1]);
	}

	[Fact]
	public void LevelSelection_OpensATileOnlyAfterTheOneBefore_PerRow_BrowsesPages_AndGoesBack()
	{
		Game game = new Game("LevelCompleted\tstring\t21,23,28", "LevelCompletedTap\tstring\t22", "s21\tint\t2", "s22tap\tint\t1");
		string[] screens = Screens(game.Run("click play; sec 3; print; drag 800,300 200,300; sec 2; print; "
			+ "click changeGameModeIcon; sec 3; print; click toMainMenuIcon; sec 1; print"));
		// Row 1, page 1: tiles 1, 2 and 4 open (1 and 3 done), tile 3 locked; tile 1's two stars.
		Assert.Contains("Button InvisibleButton (58,48 168x168)", screens[0]);
		Assert.Contains("Button InvisibleButton (283,48 168x168)", screens[0]);
		Assert.Contains("Texture padlockTexture (534,65", screens[0]);
		Assert.Contains("Button InvisibleButton (734,48 168x168)", screens[0]);
		Assert.Equal(2, Count(screens[0], "Texture star_full"));
		// Dragged to page 2: tiles 9 to 16, tile 9 open (8 done), tile 10 locked.
		Assert.Contains("Label \"9\"", screens[1]);
		Assert.DoesNotContain("Label \"1\"", screens[1]);
		Assert.Contains("Button InvisibleButton (58,48 168x168)", screens[1]);
		Assert.Contains("Texture padlockTexture (308,65", screens[1]);
		// Row 2 keeps the page; only its own list opens tiles, so tile 9 is locked there.
		Assert.Contains("Texture levels2Logo", screens[2]);
		Assert.Contains("Texture padlockTexture (83,65", screens[2]);
		Assert.StartsWith("0 TitleScreen", screens[3]);
	}

	[Fact]
	public void LoadingScreen_ShowsAHint_LoadsTheScene_AndTheLevelClosesIt()
	{
		string[] hints = { "Drag a robot from the menu", "Tap a robot to change", "Every robot has a slot", "Fill the goal meters", "Drop a robot on another" };
		string output = new Game().Run("print; look AfrobotLaser; sec 1; print; look AfrobotLaser; sec 4; look AfrobotLaser", "--scene", "22");
		string[] screens = Screens(output);
		Assert.StartsWith("22 Level2_Song2", screens[0]);
		Assert.Contains("Texture loadingBackground", screens[0]);
		Assert.Contains(hints, hint => screens[0].Contains("Label \"" + hint));
		Assert.DoesNotContain("PauseButton", screens[0]);
		Assert.DoesNotContain("loadingBackground", screens[1]);
		Assert.Contains("Button PauseButton", screens[1]);
		// The robots' drum effects are on over the loading screen, off when it closes, and on again with the drumming.
		string[] lasers = output.Split("look AfrobotLaser").Skip(1).Select(look => look.Split('\n')[0]).ToArray();
		Assert.Equal(new[] { false, true, false }, lasers.Select(look => look.EndsWith(" hidden")));
	}

	[Fact]
	public void LevelDone_KeepsTheBestStars_AndRecordsTheLevel()
	{
		Game game = new Game("s21\tint\t3");
		// Started on the level itself the robots change mood on a tap; done after a minute, for 2 stars.
		string output = game.Run("sec 60; drag Afrobot Slot3; drag Babybot Slot2; drag Ballbot Slot1; look GoalMeterFrame; "
			+ "tap Afrobot; sec 1; look GoalMeterFrame; tap Babybot; tap Ballbot; sec 12; print; look GoalMeterFrame", "--scene", "21");
		string[] screens = Screens(output);
		// The goal meters' frame turns from grey toward green with the success percent: 0.8, then 1.
		Assert.Equal(new[] { "0.500, 0.500, 0.500", "0.100, 0.900, 0.100", "0.000, 1.000, 0.000" },
			output.Split("look GoalMeterFrame").Skip(1).Select(look => look.Split("RGBA(")[1].Substring(0, 19)));
		Assert.Equal(2, Count(screens[0], "Texture star_full"));
		Assert.Contains("Label \"1 minute", screens[0]);
		string prefs = File.ReadAllText(game.Prefs);
		Assert.Contains("s21\tint\t3\n", prefs);
		Assert.Contains("LevelCompleted\tstring\t21\n", prefs);
	}

	[Fact]
	public void PauseMenu_PausesContinuesRestartsGoesToTheMainMenu_TogglesHelp_AndItsNextRecordsTheSolvedLevel()
	{
		string[] screens = Screens(new Game().Run("sec 1; drag Afrobot Slot3; wait 2; click PauseButton; wait 1; print; "
			+ "click ContinueButton; wait 1; print; click PauseButton; wait 1; click RestartButton; sec 2; print; "
			+ "click PauseButton; wait 1; click MainMenuButton; sec 2; print", "--scene", "21"));
		Assert.Contains("Button RestartButton", screens[0]);
		Assert.Contains("Button MainMenuButton", screens[0]);
		Assert.Contains("Button ContinueButton", screens[0]);
		Assert.DoesNotContain("ContinueButton", screens[1]);
		Assert.Contains("Button PauseButton", screens[1]);
		// The restarted level starts over with its first hint.
		Assert.Contains("\"Drag the Afrobot into its slot\"", screens[2]);
		Assert.StartsWith("1 LevelSelectionMenu", screens[3]);

		screens = Screens(new Game().Run("sec 1; click HelpButton; wait 1; print; click HelpButton; wait 1; print", "--scene", "22"));
		Assert.Contains("\"Drag the robots from the menu into the slots\"", screens[0]);
		Assert.DoesNotContain("hudtext_bg", screens[1]);

		// Level 3 solved with the pause menu opened at once: its Next records level 3 and goes on.
		Game solved = new Game();
		screens = Screens(solved.Run("sec 1; drag Afrobot Slot3; drag Babybot Slot2; drag Ballbot Slot1; tap Afrobot; tap Babybot; "
			+ "hold Menu; tap Ballbot; release Menu; print; click NextLevelButton; sec 6; print", "--scene", "23"));
		Assert.Contains("Button NextLevelButton", screens[0]);
		Assert.StartsWith("8 CutScene4", screens[1]);
		string prefs = File.ReadAllText(solved.Prefs);
		Assert.Contains("LevelCompleted\tstring\t23\n", prefs);
		Assert.Contains("s23\tint\t", prefs);
	}

	[Fact]
	public void LevelEditor_PutsTheRobotsPlacedByHandIntoTheirSlots()
	{
		Game game = new Game("LevelCompleted\tstring\t" + string.Join(",", Enumerable.Range(21, 18)));
		// Tile 19 is a throwing boss level; a tap on a robot in a slot shows its tap progress bar.
		string[] screens = Screens(game.Run("click play; sec 3; drag 800,300 200,300; sec 2; drag 800,300 200,300; sec 2; "
			+ "click 19; sec 8; click play; sec 6; print; tap Babybot; wait 2; print"));
		Assert.StartsWith("39 Level19_Song19", screens[0]);
		Assert.DoesNotContain("enemy_healthbar", screens[0]);
		Assert.Contains("Texture enemy_healthbar", screens[1]);
	}
}

/*
 * Drives a Game through typed command strings and checks the text it prints: click, tap, drag,
 * key, sec and wait steer it, and each print adds one entry to the array that Screens returns.
 * Each entry starts with the scene's number and name, and the asserts search it for textures,
 * labels and button rectangles. Saved progress goes in through Game's constructor and is read back
 * from the Prefs file. Options such as --platform, --device, --slide and --scene choose the device
 * and the first scene. One Game can be run twice to show what lasts between runs.
 */
using System.IO;
using System.Linq;
using Xunit;
using static Game;

/// <summary>
/// The screens around the levels: title, cut scenes, help hints, settings, credits and the finale,
/// each played from the start with typed commands.
/// </summary>
public class ScreenTests
{
	[Fact]
	public void TitleLeadsToEachScreenAndBack()
	{
		string[] screens = Screens(new Game().Run("print; click settingsIcon; wait 3; print; click play; wait 3; print; click creditsIcon; sec 2; print; click play; sec 2; print; click play; sec 3; print; click toMainMenuIcon; sec 3; print"));
		// Seven prints give seven entries, and the text before each entry's first comma is its
		// scene, such as "0 TitleScreen". Play on the settings and credits screens leads back to
		// the title, and toMainMenuIcon leaves the level selection.
		Assert.Equal(new[] { "0 TitleScreen", "3 SettingsScreen", "0 TitleScreen", "4 CreditsScreen", "0 TitleScreen", "1 LevelSelectionMenu", "0 TitleScreen" }, screens.Select(s => s.Substring(0, s.IndexOf(','))));
		Assert.Contains("Texture settingsIcon", screens[0]);
		Assert.Contains("Texture play", screens[0]);
		Assert.Contains("Texture creditsIcon", screens[0]);
	}

	[Fact]
	public void OnlyAnXperiaPlayWithItsSlideOpenTakesTheKeypad()
	{
		// These keys reach the credits only if the keypad works: RightArrow moves the highlight
		// off play, and JoystickButton0 picks the item.
		string keys = "click Accept; wait 2; key RightArrow; key JoystickButton0; wait 3; print";
		Assert.StartsWith("scene 4 CreditsScreen", new Game().Run(keys, "--platform", "android", "--device", "R800i", "--slide", "open"));
		// Without the android platform the same device and slide give no keypad. A Nexus One, or
		// an R800i with its slide closed, also stays on the title.
		Assert.DoesNotContain("CreditsScreen", new Game().Run(keys, "--device", "R800i", "--slide", "open"));
		Assert.StartsWith("scene 0 TitleScreen", new Game().Run(keys, "--platform", "android", "--device", "Nexus One", "--slide", "open"));
		Assert.StartsWith("scene 0 TitleScreen", new Game().Run(keys, "--platform", "android", "--device", "R800i", "--slide", "closed"));
	}

	[Fact]
	public void CutScenesComeBeforeTheFirstLevel()
	{
		// The three prints after the click on tile 1 catch the first cut scene at three moments:
		// background only, then picture and speech bubble without a play button, then the play
		// button.
		string[] screens = Screens(new Game().Run("click play; sec 3; click 1; wait 15; print; sec 1; print; sec 3; print; click play; sec 2; print; click 480,100; sec 3; print"));
		Assert.StartsWith("5 CutScene1", screens[0]);
		Assert.Contains("Texture cutScene1Background", screens[0]);
		Assert.DoesNotContain("Picture", screens[0]);
		Assert.Contains("Texture cutScene1Picture", screens[1]);
		Assert.Contains("Texture speechBubble", screens[1]);
		Assert.Contains("Label \"Part 1 of the story\"", screens[1]);
		Assert.DoesNotContain("Texture play", screens[1]);
		Assert.Contains("Texture play", screens[2]);
		// The play button leads to the second part, a click before its end skips it into level 1.
		Assert.StartsWith("6 CutScene2", screens[3]);
		Assert.DoesNotContain("Texture play", screens[3]);
		Assert.StartsWith("21 Level1_Song1", screens[4]);
	}

	[Fact]
	public void HelpShowsAndAdvancesOnAClick()
	{
		// Scene 22 shows no help on its own. The button opens the first hint, each click anywhere
		// moves on, and the click after the second hint closes the panel.
		string[] screens = Screens(new Game().Run("sec 4; print; click HelpButton; wait 2; print; click 300,300; wait 2; print; click 300,300; wait 2; print", "--scene", "22"));
		Assert.DoesNotContain("hudtext_bg", screens[0]);
		Assert.Contains("Label \"Drag the robots from the menu into the slots\"", screens[1]);
		Assert.Contains("Texture pointer", screens[1]);
		Assert.Contains("Label \"Tap a robot on its beat until it plays along\"", screens[2]);
		Assert.DoesNotContain("hudtext_bg", screens[3]);
	}

	[Fact]
	public void HelpWaitsWhileThePauseMenuIsUp()
	{
		// Level 12 opens with the boss help; the click on pause moves it on before the menu comes.
		string[] screens = Screens(new Game().Run("sec 4; print; click PauseButton; wait 2; print; click 100,550; wait 2; click 100,550; wait 2; click ContinueButton; wait 2; print", "--scene", "32"));
		// The two clicks at 100,550 come while the menu is up. If they had moved the help on, the
		// second hint would be gone by the last print.
		Assert.Contains("Label \"The turris takes over a robot and shoots at it\"", screens[0]);
		Assert.DoesNotContain("hudtext_bg", screens[1]);
		Assert.Contains("Label \"Tap that robot on its beat: its notes hit the turris\"", screens[2]);
	}

	[Fact]
	public void TutorialPointerClosesOnlyWhenItsRobotStandsInASlot()
	{
		// The click at 100,100 leaves the drag hint in place, and only Afrobot in Slot3 brings the
		// tap hint.
		string[] screens = Screens(new Game().Run("sec 4; click 100,100; wait 2; print; drag Afrobot Slot3; wait 3; print", "--scene", "21"));
		Assert.Contains("Label \"Drag the Afrobot into its slot\"", screens[0]);
		Assert.Contains("Label \"Tap the robot on its beat. Touch the helper to hear how\"", screens[1]);
	}

	[Fact]
	public void RobotHintsShowForCrazyLoneAndAttackedRobots()
	{
		// The same eight taps on Babybot: half a second apart they leave it calm, and with no
		// pause between them they drive it crazy. The seeded level 1 opens tile 2.
		string slow = Repeat("tap Babybot; sec 0.5; ", 8);
		string quick = Repeat("tap Babybot; ", 8);
		string crazy = new Game("LevelCompleted\tstring\t21").Run("click play; sec 3; click 2; sec 6; drag Babybot Slot1; sec 1; " + slow + "print; " + quick + "wait 3; print");
		string[] screens = Screens(crazy);
		Assert.DoesNotContain("crazy", screens[0]);
		Assert.Contains("Label \"Too many taps drove this robot crazy: drag it to the menu to calm it\"", screens[1]);

		// Afrobot in Slot3 with Ballbot in Slot1 shows no warning. The hint comes only once
		// Ballbot moves to Slot2, beside Afrobot.
		string attacked = new Game("LevelCompleted\tstring\t21").Run("click play; sec 3; click 2; sec 6; drag Afrobot Slot3; drag Ballbot Slot1; sec 1; print; drag Ballbot Slot2; sec 1; print");
		screens = Screens(attacked);
		Assert.DoesNotContain("get along", screens[0]);
		Assert.Contains("Label \"These robots don't get along: move them apart\"", screens[1]);

		// On level 3 the Babybot is afraid alone until the Afrobot stands beside it.
		string lone = new Game("LevelCompleted\tstring\t21,22").Run("click play; sec 3; click 3; sec 6; drag Babybot Slot1; sec 1; print; drag Afrobot Slot2; sec 1; print");
		screens = Screens(lone);
		// The "23 " prefix shows that tile 3 loaded level 3 and not some other scene.
		Assert.StartsWith("23 ", screens[0]);
		Assert.Contains("Label \"This robot is afraid alone: put a friend next to it\"", screens[0]);
		Assert.DoesNotContain("afraid alone", screens[1]);
	}

	[Fact]
	public void ClearingSavedDataEmptiesTheProgressOnlyAfterYes()
	{
		string[] progress = { "LevelCompleted\tstring\t21,22", "s21\tint\t3" };
		// {0} becomes the answer to the clear-data question. Play then goes from settings to the
		// title and on to the level selection.
		string commands = "click settingsIcon; wait 2; click clear_saved_data; wait 2; print; click {0}; wait 2; click play; wait 2; click play; sec 3; print";
		Game kept = new Game(progress);
		string[] screens = Screens(kept.Run(string.Format(commands, "No")));
		Assert.Contains("Button \"Yes\"", screens[0]);
		Assert.StartsWith("1 LevelSelectionMenu", screens[1]);
		Assert.Contains("Texture star_full", screens[1]);
		// A page holds 8 tiles. With levels 1 and 2 done, tiles 1 to 3 are open and 5 are locked.
		// After Yes only tile 1 is open, so 7 are locked.
		Assert.Equal(5, screens[1].Split("padlockTexture").Length - 1);
		Assert.Contains("s21\tint\t3", File.ReadAllText(kept.Prefs));

		Game cleared = new Game(progress);
		screens = Screens(cleared.Run(string.Format(commands, "Yes")));
		Assert.DoesNotContain("star_full", screens[1]);
		Assert.Equal(7, screens[1].Split("padlockTexture").Length - 1);
		// The prefs file holds nothing after Yes, so the star count went with the rest of the
		// progress.
		Assert.Equal("", File.ReadAllText(cleared.Prefs).Trim());
	}

	[Fact]
	public void OnAndroidARunBeginsAtTheLicenceQuestion_AndClearingSavedDataKeepsTheAcceptance()
	{
		Game game = new Game("LevelCompleted\tstring\t21");
		// Even with --scene 21, an Android run starts on the title with the licence question.
		string[] screens = Screens(game.Run("print", "--platform", "android", "--scene", "21"));
		Assert.StartsWith("0 TitleScreen", screens[0]);
		Assert.Contains("Button \"Accept\"", screens[0]);
		screens = Screens(game.Run("click Accept; wait 2; click settingsIcon; wait 2; click clear_saved_data; wait 2; click Yes; wait 2; click play; wait 2; print", "--platform", "android"));
		Assert.Contains("Texture settingsIcon", screens[0]);
		Assert.DoesNotContain("Accept", screens[0]);
		// Clearing leaves just one entry, the acceptance, so the question does not come back.
		Assert.Equal("eulaAccepted\tint\t1", File.ReadAllText(game.Prefs).Trim());
	}

	/// <summary>
	/// Returns the y of the credits texture's rectangle. For "Texture text_credits (0,640
	/// 960x2000)" the text between the first comma and the first space is "640". The screen must
	/// contain that texture, or index 1 of the split throws.
	/// </summary>
	private static int CreditsTop(string screen)
	{
		string rect = screen.Split("Texture text_credits (")[1];
		return int.Parse(rect.Substring(rect.IndexOf(',') + 1, rect.IndexOf(' ') - rect.IndexOf(',') - 1));
	}

	[Fact]
	public void CreditsFadeInScrollAndReturnToTheTitle()
	{
		// Ten waits in, the credits have not faded in yet. A smaller top one second later means
		// the text has moved up.
		string[] screens = Screens(new Game().Run("click creditsIcon; wait 10; print; sec 2; print; sec 1; print; click play; sec 2; print"));
		Assert.DoesNotContain("text_credits", screens[0]);
		Assert.True(CreditsTop(screens[2]) < CreditsTop(screens[1]));
		Assert.StartsWith("0 TitleScreen", screens[3]);
	}

	[Fact]
	public void CreditsFollowADragAndReturnOnTheirOwnAtTheEnd()
	{
		string[] screens = Screens(new Game().Run("tap Accept; wait 3; tap creditsIcon; sec 3; print; drag 500,300 500,100; wait 1; print", "--platform", "android"));
		// A 200-pixel upward drag must lift the credits by more than 100 pixels, more than a
		// second of scrolling alone.
		Assert.True(CreditsTop(screens[1]) < CreditsTop(screens[0]) - 100);
		// The credits are still up at 38 seconds and have gone back to the title by 42.
		screens = Screens(new Game().Run("click creditsIcon; sec 38; print; sec 4; print"));
		Assert.StartsWith("4 CreditsScreen", screens[0]);
		Assert.StartsWith("0 TitleScreen", screens[1]);
	}

	[Fact]
	public void TheLastLevelLeadsIntoTheEndSongAndTheFinale()
	{
		// Level 40, a turris level, is won as tile 12 is in BossTests; its robots need 60 proper taps each.
		Game game = new Game("LevelCompleted\tstring\t" + string.Join(",", Enumerable.Range(21, 39)));
		// Range(21, 39) marks levels 1 to 39 done. At 8 tiles a page, tile 40 is on page 5, four
		// drags from the first.
		string win = "click play; sec 3; " + Repeat("drag 800,300 100,300; sec 2; ", 4) + "click 40; sec 8; " + Repeat("tap Ballbot; wait 7; ", 62)
			+ "sec 5; drag 451,332 451,250; sec 3; " + Repeat("tap Ballbot; wait 7; ", 32) + "sec 4; click InvisibleButton; sec 2; "
			+ Repeat("tap Afrobot; wait 7; ", 90) + Repeat("tap Babybot; wait 7; ", 90) + "sec 10; print; ";
		// Its next (the level-done menu's freestyle button) fades into the end song instead of a next level.
		string[] screens = Screens(game.Run(win + "click FreestyleButton; sec 6; print; sec 15; print; click play; sec 4; print; sec 20; print"));
		Assert.StartsWith("60 Level40_Song40", screens[0]);
		Assert.Contains("production_complete", screens[0]);
		// The full-screen black texture is the fade from the level-done menu into the end song,
		// gone a little later when play shows.
		Assert.Contains("Texture black (0,0 960x640)", screens[1]);
		Assert.DoesNotContain("Texture black (0,0 960x640)", screens[2]);
		Assert.Contains("Texture play", screens[2]);
		Assert.StartsWith("61 CutSceneFinale", screens[3]);
		Assert.Contains("Label \"The End\"", screens[3]);
		Assert.StartsWith("0 TitleScreen", screens[4]);
	}
}

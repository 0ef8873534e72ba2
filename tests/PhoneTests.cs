using System.IO;
using System.Linq;
using Xunit;
using static Game;

/// <summary>
/// Phones: touch play with the TimePlugin's clock, Android's back key and the exit dialog, the Xperia
/// Play keypad. Phone runs are paced in real time, so each starts near its job and plays a few seconds.
/// </summary>
public class PhoneTests
{
	private static readonly string[] android = { "--platform", "android" };
	private static readonly string[] xperiaOpen = { "--platform", "android", "--device", "R800i", "--slide", "open" };

	private static string[] With(string[] options, params string[] more)
	{
		return options.Concat(more).ToArray();
	}

	/// <summary>Keypad: a robot taken from the menu is carried right over some slots, dropped and tapped.</summary>
	private static string Place(int rightSteps)
	{
		return "hold Space; " + Repeat("key RightArrow; ", rightSteps) + "wait 2; release Space; key JoystickButton1; ";
	}

	[Fact]
	public void Android_Level1IsPlayedByTouchToLevelDone_WithFramesTimedByThePlugin()
	{
		Game game = Accepted();
		// The robots drum and the level completes only if the plugin's milliseconds drive the level's timers.
		string[] screens = Screens(game.Run("sec 4; drag Afrobot Slot3; drag Babybot Slot2; drag Ballbot Slot1; "
			+ "tap Afrobot; tap Babybot; tap Ballbot; sec 3; print", With(android, "--scene", "21")));
		Assert.Single(screens);
		Assert.StartsWith("21 Level1_Song1", screens[0]);
		Assert.Contains("Texture production_complete", screens[0]);
		Assert.Contains("LevelCompleted\tstring\t21\n", File.ReadAllText(game.Prefs));
	}

	[Fact]
	public void Android_BackKeyAsksToQuit_NoClosesTheDialogAndItOpensAgain_YesEndsTheProgram()
	{
		string[] screens = Screens(Accepted().Run("key Escape; wait 1; print; click No; wait 1; print; "
			+ "key Escape; wait 1; print; click Yes; print", With(android, "--scene", "1")));
		// Yes quits: the print after it never runs.
		Assert.Equal(3, screens.Length);
		Assert.Contains("\"Do you really want to quit?\"", screens[0]);
		Assert.StartsWith("1 LevelSelectionMenu", screens[1]);
		Assert.DoesNotContain("Do you really want to quit?", screens[1]);
		Assert.Contains("Button \"Yes\" ConfirmButton", screens[2]);
		Assert.EndsWith("Application.Quit\n", screens[2]);
	}

	[Fact]
	public void XperiaPlay_KeypadChoosesLevel1_TheLockedTileStaysShut_AndSkipsTheCutScenes()
	{
		string[] screens = Screens(Accepted().Run("sec 1; print; key RightArrow; key Space; sec 1; print; key LeftArrow; key Space; sec 1; "
			+ "key JoystickButton0; sec 0.5; key JoystickButton3; sec 4.5; print", With(xperiaOpen, "--scene", "1")));
		Assert.Equal(3, screens.Length);
		// The keypad highlight enlarges the selected tile: first tile 1, then the locked tile 2.
		Assert.Contains("Button InvisibleButton (41,31 202x202)", screens[0]);
		Assert.StartsWith("1 LevelSelectionMenu", screens[1]);
		Assert.Contains("Texture defaultLevels1Icon (266,31 202x202)", screens[1]);
		Assert.StartsWith("21 Level1_Song1", screens[2]);
	}

	[Fact]
	public void XperiaPlay_KeypadPlaysLevel1ToItsEnd_HoldingTheButtonSkipsToTheMenu()
	{
		Game game = Accepted();
		// Afrobot goes two slots right (Slot3), Babybot one (Slot2), Ballbot stays on the first free one (Slot1).
		string[] screens = Screens(game.Run("sec 4; " + Place(2) + "key UpArrow; " + Place(1) + "key UpArrow; " + Place(0)
			+ "sec 2.5; hold JoystickButton0; sec 0.5; print; release JoystickButton0; sec 4; print", With(xperiaOpen, "--scene", "21")));
		Assert.Equal(2, screens.Length);
		Assert.Contains("Texture production_complete", screens[0]);
		Assert.Contains("Button FreestyleButton", screens[0]);
		Assert.Contains("LevelCompleted\tstring\t21\n", File.ReadAllText(game.Prefs));
		// The button's release picks the selected item, the next level.
		Assert.StartsWith("22 Level2_Song2", screens[1]);
	}

	[Fact]
	public void XperiaPlay_TitleKeypad_ExitDialogByKeys_AndWithTheSlideClosedNoHighlightNorKeys()
	{
		Game game = Accepted();
		string[] screens = Screens(game.Run("print; key Escape; wait 1; key JoystickButton3; wait 1; print; "
			+ "key Escape; wait 1; key RightArrow; wait 1; print; key JoystickButton0; print", xperiaOpen));
		Assert.Equal(3, screens.Length);
		Assert.Contains("Texture play (374,246 211x211)", screens[0]);
		Assert.DoesNotContain("Do you really want to quit?", screens[1]);
		// The arrow moves the highlight to Yes (full size); the button then quits.
		Assert.Contains("Button \"Yes\" ConfirmButton (488,312 264x128)", screens[2]);
		Assert.EndsWith("Application.Quit\n", screens[2]);

		screens = Screens(game.Run("print; key Space; key JoystickButton0; wait 1; print; key Escape; wait 1; print",
			"--platform", "android", "--device", "R800i", "--slide", "closed"));
		Assert.Equal(3, screens.Length);
		Assert.Contains("Texture play (384,256 192x192)", screens[0]);
		Assert.StartsWith("0 TitleScreen", screens[1]);
		// The back key still asks, with neither button highlighted.
		Assert.Contains("Button \"No\" ConfirmButton (221,318 238x115)", screens[2]);
		Assert.Contains("Button \"Yes\" ConfirmButton (501,318 238x115)", screens[2]);
	}
}

/*
 * Holds static gameplay switches that other code reads and that components such as GamePlayTap
 * toggle; names holds a label for each of six modes.
 */
using UnityEngine;

public class GameplayTests {
	public static bool robotStickOnlySlot = false;
	public static bool helperVisible = true;
	
	public static readonly string[] names = new string[6] {
		"MSUC tap gameplay.",
		"Listen tap gameplay.",
		"MSUC hardcore tap gameplay.",
		"Listen tap gameplay.",
		"MSUC tap gameplay.",
		"MSUC hardcore tap gameplay.",
	};
	
	public static bool tapMode = false;
	public static bool tapModeListen = false;
	
	public static bool msucTap = false;
	public static bool msucTapHardcore = false;
	
	/// <summary>
	/// Reset turns tapModeListen and msucTap on, although both start as false above.
	/// </summary>
	public static void Reset() {
		robotStickOnlySlot = false;
		helperVisible = true;
		tapMode = false;
		tapModeListen = true;
		msucTap = true;
		msucTapHardcore = false;
	}
	
}

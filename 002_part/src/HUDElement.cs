/*
 * Defines what the HUD drives for tutorial elements: Reset when an element is shown, then
 * UpdateLoop and DrawGUI each frame. The text element draws a mirrored banner with an outlined,
 * centred label. The pointer element adds an image that eases between two positions given as
 * screen fractions, and it can advance the HUD once a chosen robot sits in its slot.
 */
using UnityEngine;

public abstract class HUDElement : MonoBehaviour
{
	/// <summary>
	/// The HUD reads these: a timed element closes after closeAfterTime seconds and ignores taps,
	/// and an excluded one is dropped from its list once passed.
	/// </summary>
	public bool timedElement;
	public float closeAfterTime;
	public bool excludeFromLoop;
	
	public abstract void DrawGUI();
	public abstract void UpdateLoop();
	public abstract void Reset();
}

public class HUDText : HUDElement
{
	public string text;
	private Texture2D background;
	private Font font;
	
	float backgroundWidth;
	
	// Use this for initialization
	public void Start () {
		background = Resources.Load("Textures/hudtext_bg") as Texture2D;
		font = Resources.Load("Fonts/CCWildWordsLowerRegularBig") as Font;
		
		// Scaled from a 480-pixel reference, so at 960 pixels wide the banner half is about 686
		// pixels.
		backgroundWidth = 343.0f/480.0f * Screen.width;	
	}
	
	public override void Reset()
	{
		// Reset can run before Start, so missing assets are loaded here as well.
		if (!background) {
			background = Resources.Load("Textures/hudtext_bg") as Texture2D;	
		}
		if (!font) {
			font = Resources.Load("Fonts/CCWildWordsLowerRegularBig") as Font;	
		}
		
		backgroundWidth = 343.0f/480.0f * Screen.width;	
	}
	
	public override void DrawGUI () {
		
		// Starts at the screen centre; the mirrored copy below extends leftward, forming a
		// symmetric banner.
		GUI.DrawTexture (new Rect(Screen.width/2, Screen.height * 0.8f, backgroundWidth, Screen.height * 1), background);
		
		
		//inverts horizontal rendering so that we don't have to make the image twice
		GUIUtility.ScaleAroundPivot(new Vector2(-1, 1), new Vector2(Screen.width/2, Screen.height/2));
		
		GUI.DrawTexture(new Rect(Screen.width/2, Screen.height * 0.8f, backgroundWidth, Screen.height * 1), background);
		
		
		//revert the inversion
		GUIUtility.ScaleAroundPivot(new Vector2(-1, 1), new Vector2(Screen.width/2, Screen.height/2));
		
		// GUI.skin is shared, so the font is restored at the end.
		Font prevFont = GUI.skin.font;
		if(font != null) {
			GUI.skin.font = font;
        	TitleScreen.AdjustFontSize(GUI.skin);//Auto adjust font size
		}
		Vector2 textSize = CalculateLabelSize(text);
		
		Rect textRect = new Rect(Screen.width / 2 - (textSize.x / 2), Screen.height * 0.92f, textSize.x, Screen.height * 1);
		// Outline first, so the label draws on top of it.
		Robofonics.drawBlackTextOutLinesForLabel(text, textRect, GUI.skin.GetStyle("label"));
		GUI.Label (textRect, text);
		GUI.skin.font = prevFont;
	}
	
	public override void UpdateLoop () {
	}
	
	Vector2 CalculateLabelSize(string text)
	{
		return GUI.skin.GetStyle("label").CalcSize(new GUIContent(text));
	}
}

public class HUDTextWithPointer : HUDText
{
    /// <summary>
    /// The image.
    /// </summary>
    public Texture2D image;

    /// <summary>
    /// The start position.
    /// </summary>
    public Vector2 startPosition = new Vector2(0.0f, 0.0f);
    /// <summary>
    /// The target position.
    /// </summary>
    public Vector2 targetPosition = new Vector2(0.0f, 0.0f);
    /// <summary>
    /// The start angle.
    /// </summary>
    public float startAngle;
    /// <summary>
    /// The target angle.
    /// </summary>
    public float targetAngle;

    /// <summary>
    /// The move time multiplier.
    /// </summary>
    public float moveTimeMultiplier = 10.0f;

    public bool loopPointer;
    private Vector2 pointerPosition;
    private float pointerAngle;
    private bool isMoving;
    private float timer;
    
    private float pointerWidth;
    private float pointerHeigth;
	public bool closeWhenRobotInSlot;
	public Transform triggerRobot;
	private Robot robot;
	private HUD hud;
	
    public override void Reset()
    {
        base.Reset();

        isMoving = true;
        pointerAngle = startAngle;
        pointerPosition = startPosition;

        // Sizes come from a 720-pixel reference, with width measured against screen width and
        // height against screen height.
        pointerWidth = 96.0f/720.0f*Screen.width;
        pointerHeigth = 144.0f/720.0f*Screen.height;

        timer = 0.0f;
        
        if(closeWhenRobotInSlot) {
			hud = GameObject.Find("HUD").GetComponent<HUD>();
			robot = triggerRobot.GetComponent<Robot>();
		}
    }

    public override void UpdateLoop()
    {
		if(closeWhenRobotInSlot) {
			// Asks the HUD to advance on every update while the robot is in its slot.
			if(robot.IsInSlot) {
				hud.NextElement();
			}
		}
        
		if (isMoving)
        {
            // The lerp starts from the already moved position, so the motion eases out; once timer
            // reaches 1, after moveTimeMultiplier seconds, the position lands exactly on the
            // target and the check below passes.
            timer += 1.0f / moveTimeMultiplier * Time.deltaTime;

            float x = Mathf.Lerp(pointerPosition.x, targetPosition.x, timer);
            float y = Mathf.Lerp(pointerPosition.y, targetPosition.y, timer);
            pointerAngle = Mathf.LerpAngle(pointerAngle, targetAngle, timer);

            pointerPosition.x = x;
            pointerPosition.y = y;

            if (pointerPosition == targetPosition)
            {
                if (!loopPointer)
                {
                    isMoving = false;
                }
                else
                {
                    pointerPosition = startPosition;
                    pointerAngle = startAngle;
                    timer = 0.0f;
                }
            }
        }
    }

    public override void DrawGUI()
    {
        base.DrawGUI();

        Matrix4x4 matrix = GUI.matrix;
        // The pivot is the pointer's centre; positions are screen fractions, so 0.5 maps to
        // mid-screen.
        GUIUtility.RotateAroundPivot(pointerAngle, new Vector2(pointerPosition.x * Screen.width + pointerWidth / 2, pointerPosition.y * Screen.height + pointerHeigth / 2));
        GUI.DrawTexture(new Rect(pointerPosition.x * Screen.width, pointerPosition.y * Screen.height, pointerWidth, pointerHeigth), image);
        // Restores the matrix so later GUI drawing is not rotated.
        GUI.matrix = matrix;
    }
}

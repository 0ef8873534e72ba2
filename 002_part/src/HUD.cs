using System.Collections.Generic;
using UnityEngine;

public class HUD : MonoBehaviour {
	
	List<HUDElement> elements;
	public List<HUDElement> tapModeElements;
	public List<HUDElement> msucModeElements;
	public bool loop;
	/// <summary>
	/// The active element.
	/// </summary>
	int activeElement;
	
	private LevelDoneMenu levelDoneMenu;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		levelDoneMenu = Camera.main.GetComponent<LevelDoneMenu>();
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		// Enabling always restarts the sequence at the first element of the mode's list.
		activeElement = 0;
		
		//check which elements list used, depending on which mode is on
		if(GameplayTests.msucTap) {
			elements = msucModeElements;
		}
		else {
			elements = tapModeElements;
		}
		
		//start first element if the list is filled, otherwise disable HUD
		if (elements != null && activeElement < elements.Count) {
			elements[activeElement].Reset();
			
			if(elements[activeElement].timedElement) {
				// Timed elements advance themselves by the invoke; clicks and touches skip them.
				Invoke("CloseTimedElement", elements[activeElement].closeAfterTime);
			}
		}
		else {
			enabled = false;
		}
	}
	
	public void NextElement () {
		//This checks whether the element needs to be removed from the loop or not
		if(elements[activeElement].excludeFromLoop) {
			elements.Remove(elements[activeElement]);
		}
		else{
			activeElement++;
		}
		
		//show next element if there is one
		if (activeElement < elements.Count) {
			elements[activeElement].Reset();
			
			if(elements[activeElement].timedElement) {
				Invoke("CloseTimedElement", elements[activeElement].closeAfterTime);
			}
		}
		else {
			//all elements have been shown, cycle
			activeElement = 0;
			
			//check if we have to stop after one loop or not (or nothing is left to loop)
			if (!loop || elements.Count == 0) {
				//disable HUD
				enabled = false;	
			}
			else {
				//loop was set to true, so Reset() the first element!
				elements[activeElement].Reset();
				
				if(elements[activeElement].timedElement) {
					Invoke("CloseTimedElement", elements[activeElement].closeAfterTime);
				}
			}
		}
	}
	
	public void CloseHUD () {
		//set active element to 0, ready for next OnEnable() call
		activeElement = 0;
		enabled = false;	
		// Pending timed closes are cancelled so a closed HUD is not advanced afterwards.
		CancelInvoke();
	}
	
	public void StartHUD() {
		activeElement = 0;
		
		//start first element, this may be needed if the OnEnable method would reset it
		if (activeElement < elements.Count) {
			elements[activeElement].Reset();
			
			if(elements[activeElement].timedElement) {
				Invoke("CloseTimedElement", elements[activeElement].closeAfterTime);
			}
		}	}
	
	void CloseTimedElement() {
		elements[activeElement].enabled = false;
		NextElement();
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
		// Input and element updates are paused while loading, during level-done screens, the main
		// menu or after completion.
		if (Robofonics.isLoading 
		    || (levelDoneMenu != null && levelDoneMenu.CurrentState != LevelDoneMenu.State.Hidden)
		    || MainMenu.menuVisible
		    || Robofonics.LevelCompletedCached) {
			return;
		}
		
		if (activeElement < elements.Count) {
			elements[activeElement].UpdateLoop();
		}				
		
		// on non-mobile build, next scene on mouse click
		if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
		{
			if (Input.GetMouseButtonUp(0))
			{
				// Reading the active element here assumes the list is non-empty; an empty list
				// reaches this only if the HUD stays enabled.
				if (!elements[activeElement].timedElement)
				{
					// Pointer hints that wait for a robot in its slot cannot be dismissed by a
					// click.
					if(!(elements[activeElement] is HUDTextWithPointer) || !((elements[activeElement] as HUDTextWithPointer).closeWhenRobotInSlot)) {
						NextElement();
					}
				}
			}
		}
		else
		{
			// on mobile build, next scene on single touch
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					if (!elements[activeElement].timedElement)
					{
						if(!(elements[activeElement] is HUDTextWithPointer) || !((elements[activeElement] as HUDTextWithPointer).closeWhenRobotInSlot)) {
							NextElement();
						}
					}
				}
			}
		}
		
		/*Xperia Play - On tutorial screen press joystick X or Y button*/
		if(TitleScreen.isSonyXperia && TitleScreen.isSlideOpen() && !ExitConfirmDialog.visible) { //can't use Input.GetKey because it's being used for the power up marking, this way we allow the button to be held down. 
			// Key-up is used so holding the button does not repeatedly advance.
			if(Input.GetKeyUp("joystick button 0") || Input.GetKeyUp("joystick button 3")) {
				if (!elements[activeElement].timedElement) {
					if(!(elements[activeElement] is HUDTextWithPointer) || !((elements[activeElement] as HUDTextWithPointer).closeWhenRobotInSlot)) {
						NextElement();
					}
				}
			}
		}
	}
	
	public void DrawGUI () {
		if (Robofonics.isLoading 
		    || (levelDoneMenu != null && levelDoneMenu.CurrentState != LevelDoneMenu.State.Hidden)
		    || MainMenu.menuVisible
		    || Robofonics.LevelCompletedCached) {
			return;
		}
		
		if (activeElement < elements.Count) {
			elements[activeElement].DrawGUI();
		}
	}
}

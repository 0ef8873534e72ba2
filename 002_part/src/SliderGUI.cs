/*
 * Component with no behaviour beyond an empty public constructor.
 */
using UnityEngine;

public class SliderGUI : MonoBehaviour {
	
	public SliderGUI() { }
}

/*
 * Shows the version label near the top right and persists across scene loads when development is
 * set; otherwise it destroys itself at start.
 */
using UnityEngine;

public class VersionGUI : MonoBehaviour
{
	public string version = string.Empty;
	public bool development = false;
	void Start()
	{
		if (!development)
			Destroy(gameObject);
		else
			DontDestroyOnLoad(this);
	}
	
	void OnGUI()
	{
		GUI.Label(new Rect(Screen.width-350,0,270,50),version);
	}
}

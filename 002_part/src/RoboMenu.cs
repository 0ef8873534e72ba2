using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The robot menu on the level's camera: a row of the robots not yet placed, left to right in
/// robotList order, standing in the menu area (menuCollider, a child of the camera tagged
/// ItemPlatform). The row follows the camera and scrolls when the menu is dragged.
/// </summary>
public class RoboMenu : MonoBehaviour
{
	public Collider menuCollider;
	public float robotSpacing = 2.0f;

	private List<Transform> robots = new List<Transform>();
	private HashSet<Transform> draggedRobots = new HashSet<Transform>();
	private float scroll;
	private float lastDragX;
	private int lastDragFrame = -2;

	public List<Transform> Robots { get { return robots; } }
	public Collider MenuCollider { get { return menuCollider; } }

	void Start()
	{
		// Every robot standing in no slot starts in the menu; LevelEditor then takes out the
		// ones placed by hand.
		foreach (Transform robot in Robofonics.robotList)
		{
			if (!robot.GetComponent<Robot>().IsInSlot)
			{
				robots.Add(robot);
			}
		}
	}

	void LateUpdate()
	{
		Bounds area = menuCollider.bounds;
		// The row can only scroll as far as it is wider than the menu area.
		scroll = Mathf.Clamp(scroll, Mathf.Min(0f, area.size.x - robots.Count * robotSpacing), 0f);
		int place = 0;
		foreach (Transform robot in robots)
		{
			// Dragged robots follow the finger; hidden backup robots take no place of their own.
			if (draggedRobots.Contains(robot))
				continue;
			robot.position = new Vector3(area.min.x + (place + 0.5f) * robotSpacing + scroll, area.center.y, robot.position.z);
			if (!robot.GetComponent<Robot>().backup)
				place++;
		}
	}

	public bool IsInMenu(Vector3 point)
	{
		Bounds area = menuCollider.bounds;
		return point.x >= area.min.x && point.x <= area.max.x && point.y >= area.min.y && point.y <= area.max.y;
	}

	public bool IsInMenu(Transform robot)
	{
		return IsInMenu(robot.position);
	}

	/// <summary>
	/// Scrolls the row by the finger's move along the menu since the last frame; a drag that did
	/// not go on from the last frame only takes its starting point.
	/// </summary>
	public void MenuDraggedHandler(Vector3 point)
	{
		float x = point.x - transform.position.x;
		if (Time.frameCount == lastDragFrame + 1)
			scroll += x - lastDragX;
		lastDragX = x;
		lastDragFrame = Time.frameCount;
	}

	void RobotDraggedHandler(GameObject robot)
	{
		draggedRobots.Add(robot.transform);
	}

	void ToMenuHandler(Transform robot)
	{
		draggedRobots.Remove(robot);
		if (!robots.Contains(robot))
			robots.Add(robot);
		ReorderRobots();
	}

	void ResetFromMenuHandler(Transform robot)
	{
		draggedRobots.Remove(robot);
		robots.Remove(robot);
	}

	/// <summary>
	/// A backup robot that took over changes the order of robotList; the menu follows it.
	/// </summary>
	void ReorderRobotsHandler(Robot robot)
	{
		ReorderRobots();
	}

	void ReorderRobots()
	{
		robots.Sort((r1, r2) => Robofonics.robotList.IndexOf(r1).CompareTo(Robofonics.robotList.IndexOf(r2)));
	}
}

/*
 * Holds serializable integer moods, starting empty; the slot transform isn't serialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RobotWinningConditions
{
	[NonSerialized]
	public Transform slot;
	public List<int> moods = new List<int>();
}

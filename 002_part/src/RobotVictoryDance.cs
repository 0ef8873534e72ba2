/*
 * Holds a song name, with its dance clip excluded from serialization.
 */
using System;
using UnityEngine;

[Serializable]
public class RobotVictoryDance
{
	public string songName;
	[NonSerialized]
	public AnimationClip victoryDance;
}

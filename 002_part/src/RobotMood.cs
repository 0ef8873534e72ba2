/*
 * Serializable pair of a material and a drumming pattern string, defaulting to "o-".
 */
using System;
using UnityEngine;

[Serializable]
public class RobotMood
{
	public Material material;
	public string drummingPattern = "o-";
}

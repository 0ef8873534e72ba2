using UnityEngine;

/// <summary>
/// Sent to the main camera after every robot hit, proper or not.
/// </summary>
public struct ItemHitData
{
	public Robot SourceRobot { get; set; }
	public ItemBase TargetItem { get; set; }
	public bool ProperHit { get; set; }
}

public abstract class ItemBase : MonoBehaviour
{
	/// <summary>
	/// Synchronizes the position.
	/// </summary>
	/// <param name='itemBase'>
	/// Item base.
	/// </param>
	public abstract void SyncPosition (ItemBase itemBase);
	
	/// <summary>
	/// Compares the position.
	/// </summary>
	/// <returns>
	/// <c>true</c>, if position was compared, <c>false</c> otherwise.
	/// </returns>
	/// <param name='itemBase'>
	/// Item base.
	/// </param>
	public abstract bool ComparePosition (ItemBase itemBase);
	
	/// <summary>
	/// Robots the hit.
	/// </summary>
	/// <param name='robot'>
	/// Robot.
	/// </param>
	/// <param name='properHit'>
	/// Proper hit.
	/// </param>
	public abstract void RobotHit (Robot robot, float properHit);
}

/*
 * Event data for a merge: result merger, its position and CPS change.
 */
using UnityEngine;

public class OnMergedArgs : System.EventArgs
{
	public Merger resultMerger;
	public Vector3 resultMergerPosition;
	public double CPSValueChange;
	public bool fromSpecialBox;
}

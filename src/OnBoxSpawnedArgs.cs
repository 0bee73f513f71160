/*
 * Event data naming the shelf slot where a box was spawned.
 */
using UnityEngine;

public class OnBoxSpawnedArgs : System.EventArgs
{
	public ShelfSlotBehavior spawnedSlot;
}

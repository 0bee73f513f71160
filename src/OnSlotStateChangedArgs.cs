/*
 * Event data carrying how many slots are left after a slot change.
 */
using UnityEngine;

public class OnSlotStateChangedArgs : System.EventArgs
{
	public int slotLeft;
}

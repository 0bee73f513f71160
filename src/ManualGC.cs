/*
 * Forces a full garbage collection whenever its public method is called.
 */
using UnityEngine;

public class ManualGC : MonoBehaviour
{
	public void CollectGC()
	{
		System.GC.Collect();
	}
}

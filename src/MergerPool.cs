/*
 * Pool of mergers that publishes the first instance to wake as Instance.
 */
using UnityEngine;

public class MergerPool : Pooling<MergerBehavior>
{
	public static MergerPool Instance { get; private set; }

	protected override void Awake()
	{
		if (!Instance)
		{
			Instance = this;
		}
		base.Awake();
	}
}

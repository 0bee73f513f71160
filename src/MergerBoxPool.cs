/*
 * Pool of merger boxes that exposes the first instance to wake as the shared static Instance.
 */
using UnityEngine;

public class MergerBoxPool : Pooling<MergerBoxBehaviour>
{
    public static MergerBoxPool Instance { get; private set; }

    protected override void Awake()
    {
        if (!Instance)
        {
            Instance = this;
        }
        base.Awake();
    }
}

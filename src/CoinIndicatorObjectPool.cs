/*
 * Pool of coin indicators; the first pool to wake becomes the static Instance.
 */
using UnityEngine;

public class CoinIndicatorObjectPool : Pooling<CoinIndicatorObject>
{
    public static CoinIndicatorObjectPool Instance { get; private set; }

    protected override void Awake()
    {
        if (!Instance)
        {
            Instance = this;
        }

        base.Awake();
    }
}

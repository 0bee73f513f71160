/*
 * Every mergeInterval seconds, asks the shelf to auto-merge, but only while the double-gold buff
 * is active.
 */
using UnityEngine;

public class AutoMergeManager : MonoBehaviour
{
    float tick = 1;
    [SerializeField] float mergeInterval = default;

    [SerializeField] Buff doubleGoldBuff = default;

    void Start()
    {
        tick = Time.time + mergeInterval;
    }

    void Update()
    {
        if (Time.time > tick)
        {
            if(doubleGoldBuff.IsActive)
                ShelfController.Instance.AutoMerge();
            // The timer restarts even when the buff is off, e.g. interval 2 checked at 5.03 waits
            // until after 7.03.
            tick = Time.time + mergeInterval;
        }
    }
}

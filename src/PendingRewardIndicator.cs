/*
 * Shows this object while any achievement reward waits to be claimed and hides it otherwise.
 */
using UnityEngine;

public class PendingRewardIndicator : MonoBehaviour
{
    void Awake()
    {
        // The static subscription keeps working while the object is inactive, which lets it
        // reactivate itself.
        AchievementDatabase.Subscribe_OnPendingRewardChanged(OnPendingRewardChangedHandler);
    }

    void OnPendingRewardChangedHandler(object sender, PendingRewardChangedArg args)
    {
        if (args.pendingCount > 0)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}

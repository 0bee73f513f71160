/*
 * Sets up the Faster Box upgrade with its save key and two store products. IdleBox maps a saved
 * count of 0, 1 or 2 to intervals of 10, 5 or 2.5 seconds.
 */
using CalmeZaGame;
using UnityEngine;

public class FasterBoxUpgrade : Upgrade
{
    #region MonoBehaviour Function
    private void Awake()
    {
        upgradeKey = MyPlayerPrefs.FasterBoxUpgradeCountKey;

        iapKeys = new Purchaser.ProductKey[]
        {
            Purchaser.ProductKey.FasterBox1,
            Purchaser.ProductKey.FasterBox2
        };
    }
    #endregion
}

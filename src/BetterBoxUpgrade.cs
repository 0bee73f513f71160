/*
 * Sets up the Better Box upgrade by filling in the key, gold price and store product list that the
 * Upgrade base class works from. All three are assigned in Awake, so they are in place before any
 * other component's Start reads them.
 */
using CalmeZaGame;
using UnityEngine;

public class BetterBoxUpgrade : Upgrade
{
    #region MonoBehaviour Function
    private void Awake()
    {
        // The saved purchase count for this upgrade is read and written under this key.
        upgradeKey = MyPlayerPrefs.BetterBoxUpgradeCountKey;

        // A single gold price is given, while there are 32 store products.
        goldCost = new double[]{
            5000000
        };
        
        // These are the 32 products BetterBox2 through BetterBox33, in order. Each one must also
        // appear in Purchaser's product tables, or the store never registers it.
        iapKeys = new Purchaser.ProductKey[]
        {
            Purchaser.ProductKey.BetterBox2,
            Purchaser.ProductKey.BetterBox3,
            Purchaser.ProductKey.BetterBox4,
            Purchaser.ProductKey.BetterBox5,
            Purchaser.ProductKey.BetterBox6,
            Purchaser.ProductKey.BetterBox7,
            Purchaser.ProductKey.BetterBox8,
            Purchaser.ProductKey.BetterBox9,
            Purchaser.ProductKey.BetterBox10,
            Purchaser.ProductKey.BetterBox11,
            Purchaser.ProductKey.BetterBox12,
            Purchaser.ProductKey.BetterBox13,
            Purchaser.ProductKey.BetterBox14,
            Purchaser.ProductKey.BetterBox15,
            Purchaser.ProductKey.BetterBox16,
            Purchaser.ProductKey.BetterBox17,
            Purchaser.ProductKey.BetterBox18,
            Purchaser.ProductKey.BetterBox19,
            Purchaser.ProductKey.BetterBox20,
            Purchaser.ProductKey.BetterBox21,
            Purchaser.ProductKey.BetterBox22,
            Purchaser.ProductKey.BetterBox23,
            Purchaser.ProductKey.BetterBox24,
            Purchaser.ProductKey.BetterBox25,
            Purchaser.ProductKey.BetterBox26,
            Purchaser.ProductKey.BetterBox27,
            Purchaser.ProductKey.BetterBox28,
            Purchaser.ProductKey.BetterBox29,
            Purchaser.ProductKey.BetterBox30,
            Purchaser.ProductKey.BetterBox31,
            Purchaser.ProductKey.BetterBox32,
            Purchaser.ProductKey.BetterBox33,
        };
    }
    #endregion
}

/*
 * Jobs 13 to 18: the shop, the two box upgrades, the store, the free gift and the buffs, played
 * from the start.
 */
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using Xunit;

public class ShopAndBoostTests
{
    /// <summary>
    /// Shop rows are clones sharing one name, and "#n" picks the n-th of them. Rows #1 to #35 exist
    /// and #36 does not, which gives 35 listings starting at level 2.
    /// </summary>
    const string Listing = "Canvas/Shop/Panel/List/ShopListing(Clone)";

    [Fact]
    public void Shop_lists_mergers_from_level_two_locked_until_reached_and_buying_raises_the_price()
    {
        // With 300 money the 350-price Buy is disabled and the click is ignored. After Dev money
        // the purchase goes through and the price rises from 350 to 402. Row #2 stays locked
        // because, with a highest merger of 5, only a merger with purchase unlock 5 or lower is
        // open.
        var (output, prefs) = Start.Play($"wait 2.5\nclick Canvas/Bottom/Shop\nwait 0.1\nshow {Listing}#1\nshow {Listing}#2\nshow {Listing}#35\nshow {Listing}#36\n"
            + $"click {Listing}#1/Buy\nclick Canvas/Dev/Money\nshow {Listing}#1/Buy\nclick {Listing}#1/Buy\nshow {Listing}#1/Buy/Price\nshow Canvas/Top/Money\n"
            + "click Canvas/Shop/Panel/Close\nshow World/Boxes\n", Start.DoneWith(new { MONEY_VALUE = "300", HIGHEST_MERGER = 5 }));
        Assert.Contains($"{Listing}#1/Icon image=bag", output);
        Assert.Contains($"{Listing}#1/Buy image=button_disabled button (not interactable)", output);
        Assert.Contains($"click {Listing}#1/Buy ignored: not interactable", output);
        Assert.Equal($"{Listing}#1/Buy image=button button", output.Shown($"{Listing}#1/Buy"));
        Assert.Contains($"{Listing}#1/Buy/Price \"350\"", output);
        Assert.Equal($"{Listing}#2/Locked \"Locked\"", output.Shown($"{Listing}#2/Locked"));
        Assert.Equal($"{Listing}#35/Locked \"Locked\"", output.Shown($"{Listing}#35/Locked"));
        Assert.Contains($"no object {Listing}#36", output);
        Assert.Equal($"{Listing}#1/Buy/Price \"402\"", output.Shown($"{Listing}#1/Buy/Price"));
        Assert.Equal("Canvas/Top/Money \"999K\"", output.Shown("Canvas/Top/Money"));
        Assert.Equal("World/Boxes/Box(Clone) sprite=box_normal at (0, 0)", output.Shown("World/Boxes/Box(Clone)"));
        // SHOP_2 counts purchases of level 2. The bought box lands in slot 2 as NORMAL_2.
        Assert.Equal(1, (int)prefs["SHOP_2"]);
        Assert.Equal(1, (int)prefs["ACHIEVEMENT_ACHIEVED_COUNT_ACH3"]);
        Assert.Equal("NORMAL_2", (string)prefs["SLOT_2"]);
    }

    [Fact]
    public void Better_box_waits_for_a_high_enough_bag_then_costs_gold_and_lifts_the_old_level()
    {
        // The same opening script serves three runs with different saved states.
        const string open = "wait 2.5\nclick Canvas/Bottom/Upgrades\nwait 0.1\nshow Canvas/Upgrades\n";
        // At 1.00M the 5.00M Better box cost cannot be paid, so its button is off. A Faster box
        // count of 2 is already maxed, at one box every 2.5 seconds.
        var poor = Start.Play(open, Start.DoneWith(new { MONEY_VALUE = "1.00", MONEY_ALPHABET_LVL = 2, HIGHEST_MERGER = 5, FASTER_BOX_UPGRADE = 2 }));
        Assert.Equal("Canvas/Upgrades/BetterBox/Buy image=button_gold_off button (not interactable)", poor.Output.Shown("Canvas/Upgrades/BetterBox/Buy"));
        Assert.Equal("Canvas/Upgrades/FasterBox/Buy/Cost \"MAXED\"", poor.Output.Shown("Canvas/Upgrades/FasterBox/Buy/Cost"));
        Assert.Equal("Canvas/Upgrades/FasterBox/Description \"A box every 2.5 seconds\"", poor.Output.Shown("Canvas/Upgrades/FasterBox/Description"));
        // At 33 the Better box row shows MAXED and prints no Locked line at all.
        var maxed = Start.Play(open, Start.DoneWith(new { BETTER_BOX_UPGRADE = 33 }));
        Assert.Equal("Canvas/Upgrades/BetterBox/Buy/Cost \"MAXED\"", maxed.Output.Shown("Canvas/Upgrades/BetterBox/Buy/Cost"));
        Assert.Equal("Canvas/Upgrades/BetterBox/Description \"New boxes hold level 34 bags\"", maxed.Output.Shown("Canvas/Upgrades/BetterBox/Description"));
        Assert.Null(maxed.Output.Shown("Canvas/Upgrades/BetterBox/Locked"));

        // MONEY_VALUE 6.00 with MONEY_ALPHABET_LVL 2 reads as 6.00M, since paying the 5.00M cost
        // leaves 1.00M.
        var (output, prefs) = Start.Play(open + "click Canvas/Upgrades/BetterBox/Buy\nwait 0.5\nshow Canvas/Upgrades/BetterBox\nshow Canvas/Top/Money\n"
            + "click Canvas/Upgrades/Close\nshow World/Mergers\nwait 1.5\n",
            Start.DoneWith(new { MONEY_VALUE = "6.00", MONEY_ALPHABET_LVL = 2, HIGHEST_MERGER = 5, LEVEL = 3, SLOT_1 = "MERGER_1", SLOT_2 = "NORMAL_1",
                SLOT_3 = "MERGER_1", SLOT_4 = "MERGER_1", SLOT_5 = "MERGER_1", SLOT_6 = "MERGER_1", SLOT_7 = "MERGER_1", SLOT_8 = "MERGER_1" }));
        Assert.Contains("Canvas/Upgrades/BetterBox/Buy/Cost \"5.00M\"", output);
        // After one upgrade the row describes level 3 bags and stays locked until a level 6 bag is
        // reached.
        Assert.Equal("Canvas/Upgrades/BetterBox/Description \"New boxes hold level 3 bags\"", output.Shown("Canvas/Upgrades/BetterBox/Description"));
        Assert.Equal("Canvas/Upgrades/BetterBox/Locked \"Reach Level 6 bag to upgrade\"", output.Shown("Canvas/Upgrades/BetterBox/Locked"));
        Assert.Equal("Canvas/Top/Money \"1.00M\"", output.Shown("Canvas/Top/Money"));
        Assert.StartsWith("World/Mergers/2#1 sprite=bag at (-2, 0)", output.Shown("World/Mergers/2#1"));
        Assert.Equal(1, (int)prefs["BETTER_BOX_UPGRADE"]);
        // The NORMAL_1 box already on the shelf is lifted to NORMAL_2 by the upgrade.
        Assert.Equal("NORMAL_2", (string)prefs["SLOT_2"]);
        Assert.Equal(14, (int)prefs["EXPERIENCE"]);
    }

    [Fact]
    public void Store_lists_every_product_declines_payment_and_restoring_is_apple_only()
    {
        var (output, prefs) = Start.Play("wait 2.5\nclick Canvas/Bottom/Upgrades\nwait 0.1\nshow Canvas/Upgrades/FasterBox\nclick Canvas/Upgrades/FasterBox/Buy\nwait 0.1\n"
            + "click Canvas/Upgrades/Close\nclick Canvas/Top/Settings\nclick Canvas/Settings/Restore\n", Start.Done);
        // The Faster box uses the store button with empty cost text. A declined payment is logged
        // and leaves FASTER_BOX_UPGRADE unsaved, so nothing is granted.
        Assert.Contains("[store] initialised with 34 products", output);
        Assert.Equal("Canvas/Upgrades/FasterBox/Buy image=button_store button", output.Shown("Canvas/Upgrades/FasterBox/Buy"));
        Assert.Equal("Canvas/Upgrades/FasterBox/Buy/Cost \"\"", output.Shown("Canvas/Upgrades/FasterBox/Buy/Cost"));
        Assert.Contains("[store] purchase of handbag_fasterbox1 declined", output);
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'handbag_fasterbox1', PurchaseFailureReason: PaymentDeclined", output);
        // Restoring is refused on this Linux player.
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer", output);
        Assert.Null(prefs["FASTER_BOX_UPGRADE"]);
    }

    [Fact]
    public void Free_gift_is_claimed_into_a_free_box_and_restarts_its_cooldown()
    {
        // With a highest merger of 10 the claimed gift becomes a FREE_6 box in slot 2.
        var (output, prefs) = Start.Play("wait 2.5\nclick Canvas/Bottom/Shop\nwait 0.1\nshow Canvas/Shop/Panel/FreeGift\nshow Canvas/Bottom/Shop/FreeGift\n"
            + "click Canvas/Shop/Panel/FreeGift\nwait 0.1\nshow Canvas/Shop/Panel/FreeGift\nshow Canvas/Bottom/Shop\nclick Canvas/Shop/Panel/Close\nshow World/Boxes\n",
            Start.DoneWith(new { HIGHEST_MERGER = 10 }));
        Assert.Contains("Canvas/Shop/Panel/FreeGift/Timer \"Free Gift!\"", output);
        Assert.Contains("Canvas/Shop/Panel/FreeGift/Icon image=gift anim=Shake", output);
        Assert.Contains("Canvas/Bottom/Shop/FreeGift image=badge", output);
        Assert.Equal("Canvas/Shop/Panel/FreeGift image=gift_button_off button (not interactable)", output.Shown("Canvas/Shop/Panel/FreeGift"));
        // The timer reads 09:59 right after the claim, so the cooldown is ten minutes, and the
        // saved time lies 9 to 10 minutes ahead.
        Assert.Equal("Canvas/Shop/Panel/FreeGift/Timer \"09:59\"", output.Shown("Canvas/Shop/Panel/FreeGift/Timer"));
        Assert.DoesNotContain("Canvas/Bottom/Shop/FreeGift", output.LastShow("Canvas/Bottom/Shop"));
        Assert.Equal("World/Boxes/Box(Clone) sprite=box_free at (0, 0)", output.Shown("World/Boxes/Box(Clone)"));
        Assert.Equal("FREE_6", (string)prefs["SLOT_2"]);
        Assert.InRange((Date(prefs["FREE_GIFT_AVAILABLE_TIME"]) - DateTime.UtcNow).TotalMinutes, 9, 10);
    }

    /// <summary>
    /// Saved times are written and read with the invariant culture. Parsing "ACTIVE" would throw,
    /// so Date is used only where a date is expected.
    /// </summary>
    static DateTime Date(JToken saved) => DateTime.Parse((string)saved, CultureInfo.InvariantCulture);

    [Fact]
    public void Free_gift_waits_the_short_initial_cooldown_in_the_tutorial_comes_back_when_due_and_is_kept_when_the_shelf_is_full()
    {
        // The time is taken before the run, so the 25 to 35 second window brackets the first
        // cooldown despite the run's own length. Play without prefs starts a fresh game in the
        // tutorial.
        var before = DateTime.UtcNow;
        var tutorial = Start.Play("wait 2.5\n");
        Assert.InRange((Date(tutorial.Prefs["FREE_GIFT_AVAILABLE_TIME"]) - before).TotalSeconds, 25, 35);

        // A due time one minute in the past makes the gift available and replaces the saved time
        // with "ACTIVE".
        var due = Start.Play("wait 2.5\nclick Canvas/Bottom/Shop\nwait 0.1\nshow Canvas/Shop/Panel/FreeGift\nshow Canvas/Bottom/Shop/FreeGift\n",
            Start.DoneWith(new { FREE_GIFT_AVAILABLE_TIME = before.AddMinutes(-1).ToString(CultureInfo.InvariantCulture) }));
        Assert.Equal("Canvas/Shop/Panel/FreeGift image=gift_button button", due.Output.Shown("Canvas/Shop/Panel/FreeGift"));
        Assert.Equal("Canvas/Shop/Panel/FreeGift/Timer \"Free Gift!\"", due.Output.Shown("Canvas/Shop/Panel/FreeGift/Timer"));
        Assert.NotNull(due.Output.Shown("Canvas/Bottom/Shop/FreeGift"));
        Assert.Equal("ACTIVE", (string)due.Prefs["FREE_GIFT_AVAILABLE_TIME"]);

        // With all six slots full, the claim shows the full-shelves message, keeps the gift
        // available and writes no cooldown time.
        var (output, prefs) = Start.Play("wait 2.5\nclick Canvas/Bottom/Shop\nwait 0.1\nclick Canvas/Shop/Panel/FreeGift\nshow Canvas/ShelfFull/Panel/Text\nshow Canvas/Shop/Panel/FreeGift/Timer\n",
            Start.DoneWith(new { SLOT_1 = "MERGER_1", SLOT_2 = "MERGER_2", SLOT_3 = "MERGER_3", SLOT_4 = "MERGER_4", SLOT_5 = "MERGER_5", SLOT_6 = "MERGER_6" }));
        Assert.Equal("Canvas/ShelfFull/Panel/Text \"Your shelves are full!\"", output.Shown("Canvas/ShelfFull/Panel/Text"));
        Assert.Equal("Canvas/Shop/Panel/FreeGift/Timer \"Free Gift!\"", output.Shown("Canvas/Shop/Panel/FreeGift/Timer"));
        Assert.Null(prefs["FREE_GIFT_AVAILABLE_TIME"]);
    }

    [Fact]
    public void Watching_the_ad_starts_double_gold_and_its_panel_button_and_money_per_second_follow()
    {
        // MPS 1.00 doubles to 2.00 while the buff runs. After 1.2 seconds the timer reads 04:59,
        // and the end time is saved 4 to 5 minutes ahead.
        var (output, prefs) = Start.Play("wait 2.5\nclick Canvas/Bottom/DoubleGold\nwait 0.1\nshow Canvas/DoubleGold\nclick Canvas/DoubleGold/Watch\nwait 1.2\n"
            + "show Canvas/DoubleGold\nshow Canvas/Bottom/DoubleGold\nshow Canvas/Top/MoneyPerSecond\n", Start.DoneWith(new { SLOT_1 = "MERGER_1", MPS_VALUE = "1.00" }));
        Assert.Contains("Canvas/DoubleGold/Timer \"INACTIVE\"", output);
        Assert.Contains("[firebase] event rewarded_ads_impression_DOUBLE_GOLD", output);
        Assert.Equal("Canvas/DoubleGold/Title \"Double gold is on!\"", output.Shown("Canvas/DoubleGold/Title"));
        Assert.Equal("Canvas/DoubleGold/Timer \"04:59\"", output.Shown("Canvas/DoubleGold/Timer"));
        Assert.Equal("Canvas/DoubleGold/Bar image=bar fill=1.00", output.Shown("Canvas/DoubleGold/Bar"));
        Assert.DoesNotContain("Canvas/DoubleGold/Watch", output.LastShow("Canvas/DoubleGold"));
        Assert.Equal("Canvas/Bottom/DoubleGold image=double_gold_on button", output.Shown("Canvas/Bottom/DoubleGold"));
        Assert.Equal("Canvas/Top/MoneyPerSecond \"2.00\"", output.Shown("Canvas/Top/MoneyPerSecond"));
        Assert.InRange((Date(prefs["DOUBLE_GOLD_BUFF_END_TIME"]) - DateTime.UtcNow).TotalMinutes, 4, 5);
    }

    [Fact]
    public void Auto_merge_merges_a_pair_every_interval_and_an_expired_buff_ends_by_itself()
    {
        // Dates follow the invariant culture's month-first format. The auto-merge buff ends far in
        // the future and so is active. The double-gold end is already past, so start-up saves it
        // as INACTIVE.
        var (output, prefs) = Start.Play("wait 5.5\nshow World/Mergers\n", Start.DoneWith(new
        {
            SLOT_1 = "MERGER_1", SLOT_2 = "MERGER_1", SLOT_3 = "MERGER_3", HIGHEST_MERGER = 3,
            AUTO_MERGE_BUFF_END_TIME = "12/31/2099 00:00:00", DOUBLE_GOLD_BUFF_END_TIME = "12/01/2020 00:00:00",
        }));
        // The two level-1 bags in slots 1 and 2 merge into level 2 at slot 1's position. The level
        // 3 bag stays put and slot 2 is saved as EMPTY.
        Assert.StartsWith("World/Mergers/2 sprite=bag at (-2, 0)", output.Shown("World/Mergers/2"));
        Assert.StartsWith("World/Mergers/3 sprite=bag at (2, 0)", output.Shown("World/Mergers/3"));
        Assert.Equal("INACTIVE", (string)prefs["DOUBLE_GOLD_BUFF_END_TIME"]);
        Assert.Equal("EMPTY", (string)prefs["SLOT_2"]);
    }
}

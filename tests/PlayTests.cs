/*
 * Jobs 4 to 12: the idle box, boxes, merging, coins, money per second, experience and new mergers,
 * played from the start.
 */
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Each test runs the game through Start.Play and checks the printed output and saved prefs. SLOT_1
/// to SLOT_6 are the three slots of Shelf1, then the three of Shelf2. The asserted positions put
/// them at x = -2, 0 and 2, with y = 0 for Shelf1 and -2.2 for Shelf2.
/// </summary>
public class PlayTests
{
    /// <summary>
    /// FullShelf fills all six slots, and only slots 1 and 2 hold the same level, so a single merge
    /// is the one way to free a slot.
    /// </summary>
    static readonly object FullShelf = new { SLOT_1 = "MERGER_1", SLOT_2 = "MERGER_1", SLOT_3 = "MERGER_3", SLOT_4 = "MERGER_4", SLOT_5 = "MERGER_5", SLOT_6 = "MERGER_6" };

    [Fact]
    public void Idle_box_fills_counts_taps_and_drops_a_box_of_the_upgraded_level()
    {
        // With both box upgrades at level 1, the script reads the timer, taps the idle box once,
        // waits out the rest and opens the dropped box.
        var (output, prefs) = Start.Play("wait 3\nshow Canvas/Bottom/IdleBox/Time\nclick Canvas/Bottom/IdleBox\nwait 0.1\nshow Canvas/Bottom/IdleBox\n"
            + "wait 4.5\ntap World/Shelf1/Slot2\nwait 0.1\nshow World/Mergers\n", Start.DoneWith(new { BETTER_BOX_UPGRADE = 1, FASTER_BOX_UPGRADE = 1 }));
        // The upgraded timer reads 5 before the tap and 3 right after. Having 3 of 5 seconds left
        // matches the 0.40 fill, (5 - 3) / 5.
        Assert.Contains("Canvas/Bottom/IdleBox/Time \"5\"", output);
        Assert.Equal("Canvas/Bottom/IdleBox/Time \"3\"", output.Shown("Canvas/Bottom/IdleBox/Time"));
        Assert.Equal("Canvas/Bottom/IdleBox/Fill image=idle_box_fill fill=0.40 anim=Clicked", output.Shown("Canvas/Bottom/IdleBox/Fill"));
        // The tap counts once toward ACH2.
        Assert.Equal(1, (int)prefs["ACHIEVEMENT_ACHIEVED_COUNT_ACH2"]);
        // The box lands on Shelf1/Slot2 at (0, 0) and opens into a level-2 bag.
        Assert.StartsWith("World/Mergers/2 sprite=bag at (0, 0)", output.Shown("World/Mergers/2"));

        // FASTER_BOX_UPGRADE 2 shortens the timer to 3.
        var fastest = Start.Play("wait 2.5\nshow Canvas/Bottom/IdleBox/Time\n", Start.DoneWith(new { FASTER_BOX_UPGRADE = 2 }));
        Assert.Equal("Canvas/Bottom/IdleBox/Time \"3\"", fastest.Output.Shown("Canvas/Bottom/IdleBox/Time"));
    }

    [Fact]
    public void Idle_box_stops_while_the_shelf_is_full_and_resumes_when_a_slot_opens()
    {
        // After 13 seconds on a full shelf the idle box shows no time and FULL. Merging slot 1
        // onto slot 2 then frees Shelf1/Slot1.
        var (output, _) = Start.Play("wait 13\nshow Canvas/Bottom/IdleBox\nshow World/Boxes\ndrag World/Shelf1/Slot1 World/Shelf1/Slot2\nwait 0.5\n"
            + "click Canvas/NewMerger/Panel/Close\nwait 1.5\nshow Canvas/Bottom/IdleBox/Time\nwait 9\nshow World/Boxes\n", Start.DoneWith(FullShelf));
        Assert.Contains("Canvas/Bottom/IdleBox/Time \"-\"", output);
        Assert.Contains("Canvas/Bottom/IdleBox/Full \"FULL\"", output);
        // The trailing newline shows World/Boxes printed no children while the shelf was full.
        Assert.Contains("World/Boxes\n", output);
        // 1.5 seconds after the panel closes the timer reads 9. Nine seconds later a box has
        // dropped onto the freed slot at (-2, 0).
        Assert.Equal("Canvas/Bottom/IdleBox/Time \"9\"", output.Shown("Canvas/Bottom/IdleBox/Time"));
        Assert.Equal("World/Boxes/Box(Clone) sprite=box_normal at (-2, 0)", output.Shown("World/Boxes/Box(Clone)"));
    }

    [Fact]
    public void Opening_a_box_puts_its_merger_on_the_slot_and_raises_money_per_second()
    {
        // NORMAL_2 is a box in slot 1 that opens into a level-2 bag.
        var (output, prefs) = Start.Play("wait 3\nshow Canvas/Bottom/IdleBox/Time\ntap World/Shelf1/Slot1\nwait 0.1\nshow World/Mergers\nshow Canvas/Top/MoneyPerSecond\n", Start.DoneWith(new { SLOT_1 = "NORMAL_2" }));
        // Without upgrades, the idle box timer reads 10 at three seconds.
        Assert.Equal("Canvas/Bottom/IdleBox/Time \"10\"", output.Shown("Canvas/Bottom/IdleBox/Time"));
        Assert.StartsWith("World/Mergers/2 sprite=bag at (-2, 0)", output.Shown("World/Mergers/2"));
        // The opened bag sets money per second to 2.33, and slot 1's pref changes from the box to
        // MERGER_2.
        Assert.Equal("Canvas/Top/MoneyPerSecond \"2.33\"", output.Shown("Canvas/Top/MoneyPerSecond"));
        Assert.Equal("MERGER_2", (string)prefs["SLOT_1"]);
    }

    [Fact]
    public void Gift_box_reveals_its_item_and_the_rewarded_upgrade_raises_it_a_level()
    {
        // FREE_3 is a free gift box. The script opens it, reads the name, takes the rewarded
        // upgrade and closes the panel.
        var (output, prefs) = Start.Play("wait 3\ntap World/Shelf1/Slot1\nshow Canvas/GiftBox/Panel\nwait 1\nshow Canvas/GiftBox/Panel/Name\n"
            + "click Canvas/GiftBox/Panel/Upgrade\nwait 1\nshow Canvas/GiftBox/Panel\nclick Canvas/GiftBox/Panel/Close\nwait 2\nshow World/Mergers\nshow Canvas/Top/Experience\n",
            Start.DoneWith(new { SLOT_1 = "FREE_3" }));
        // The panel shows the gift box animating open, then the bag with the level-3 name.
        Assert.Contains("Canvas/GiftBox/Panel/Icon image=box_free anim=Open", output);
        Assert.Contains("Canvas/GiftBox/Panel/Name \"Bag 3\"", output);
        Assert.Contains("Canvas/GiftBox/Panel/Icon image=bag anim=Open", output);
        Assert.Equal("Canvas/GiftBox/Panel/Title \"Free Gift!\"", output.Shown("Canvas/GiftBox/Panel/Title"));
        // The rewarded ad lifts the gift to Bag 4, which is placed on slot 1. Its experience reads
        // 4 of the 35 needed at level 1.
        Assert.Contains("[ads] rewarded ad rewarded-upgrade_free_gift shown", output);
        Assert.Equal("Canvas/GiftBox/Panel/Name \"Bag 4\"", output.Shown("Canvas/GiftBox/Panel/Name"));
        Assert.StartsWith("World/Mergers/4 sprite=bag at (-2, 0)", output.Shown("World/Mergers/4"));
        Assert.Equal("Canvas/Top/Experience \"4 / 35\"", output.Shown("Canvas/Top/Experience"));
        // Opening a gift box counts toward ACH4.
        Assert.Equal(1, (int)prefs["ACHIEVEMENT_ACHIEVED_COUNT_ACH4"]);

        // Two gifts, each upgraded once: the second still reads Bag 4, so each upgrade raises its
        // own gift one level from 3 rather than stacking.
        var twice = Start.Play("wait 3\ntap World/Shelf1/Slot1\nwait 1\nclick Canvas/GiftBox/Panel/Upgrade\nwait 1\nclick Canvas/GiftBox/Panel/Close\nwait 0.5\n"
            + "tap World/Shelf1/Slot2\nwait 1\nclick Canvas/GiftBox/Panel/Upgrade\nwait 1\nshow Canvas/GiftBox/Panel/Name\n", Start.DoneWith(new { SLOT_1 = "FREE_3", SLOT_2 = "FREE_3" }));
        Assert.Equal("Canvas/GiftBox/Panel/Name \"Bag 4\"", twice.Output.Shown("Canvas/GiftBox/Panel/Name"));

        // SURPRISE_5 uses the surprise title and box image and gives a level-5 bag; the script
        // closes it without upgrading.
        var surprise = Start.Play("wait 3\ntap World/Shelf1/Slot1\nshow Canvas/GiftBox/Panel\nwait 1\nclick Canvas/GiftBox/Panel/Close\nwait 0.1\nshow World/Mergers\n",
            Start.DoneWith(new { SLOT_1 = "SURPRISE_5" }));
        Assert.Equal("Canvas/GiftBox/Panel/Title \"Surprise Box!\"", surprise.Output.Shown("Canvas/GiftBox/Panel/Title"));
        Assert.Equal("Canvas/GiftBox/Panel/Icon image=box_surprise anim=Open", surprise.Output.Shown("Canvas/GiftBox/Panel/Icon"));
        Assert.StartsWith("World/Mergers/5 sprite=bag at (-2, 0)", surprise.Output.Shown("World/Mergers/5"));
        Assert.Equal(1, (int)surprise.Prefs["ACHIEVEMENT_ACHIEVED_COUNT_ACH4"]);
    }

    [Fact]
    public void Dragging_merges_equal_mergers_moves_to_empty_slots_swaps_others_and_snaps_back_off_the_shelf()
    {
        // The level-2 bag moves from Shelf1/Slot3 to the empty Shelf2/Slot2. Dragged onto the
        // level-3 bag on Shelf1/Slot1, it swaps with it. The level-3 bag on Shelf1/Slot2, dropped
        // on the wall, snaps back. It then merges with the other level-3 bag on Shelf2/Slot2.
        // Last, the level-2 bag swaps with the NORMAL_1 box on Shelf2/Slot3, and tapping that box,
        // now on Shelf1/Slot1, opens a level-1 bag.
        var (output, prefs) = Start.Play("wait 3\ndrag World/Shelf1/Slot3 World/Shelf2/Slot2\nwait 0.5\ndrag World/Shelf2/Slot2 World/Shelf1/Slot1\nwait 0.5\n"
            + "drag World/Shelf1/Slot2 World/Wall\nwait 0.5\nshow World/Mergers\ndrag World/Shelf1/Slot2 World/Shelf2/Slot2\nwait 1\nshow World\n"
            + "drag World/Shelf1/Slot1 World/Shelf2/Slot3\nwait 0.5\ntap World/Shelf1/Slot1\nwait 0.5\nshow World/Mergers\n",
            Start.DoneWith(new { SLOT_1 = "MERGER_3", SLOT_2 = "MERGER_3", SLOT_3 = "MERGER_2", SLOT_6 = "NORMAL_1", HIGHEST_MERGER = 4 }));
        // After the swap and the snap back, level 2 sits on Shelf1/Slot1 and the two level-3 bags
        // on Shelf2/Slot2 and Shelf1/Slot2.
        Assert.Contains("World/Mergers/2 sprite=bag at (-2, 0)", output);
        Assert.Contains("World/Mergers/3#1 sprite=bag at (0, -2.2)", output);
        Assert.Contains("World/Mergers/3#2 sprite=bag at (0, 0)", output);
        Assert.StartsWith("World/Mergers/4 sprite=bag at (0, -2.2)", output.Shown("World/Mergers/4"));
        // The merge plays its sound and particle once. It logs no unlock_bag event, as the seeded
        // highest merger is already 4.
        Assert.Contains("World sound=merge (", output);
        Assert.Contains("World/MergeParticle particle plays=1", output);
        Assert.DoesNotContain("unlock_bag", output);
        // In the end, level 2 is on Shelf2/Slot3 and the opened level 1 on Shelf1/Slot1. Level 4
        // is saved in SLOT_5 and SLOT_2 is left EMPTY.
        Assert.StartsWith("World/Mergers/2 sprite=bag at (2, -2.2)", output.Shown("World/Mergers/2"));
        Assert.StartsWith("World/Mergers/1 sprite=bag at (-2, 0)", output.Shown("World/Mergers/1"));
        Assert.Equal("MERGER_4", (string)prefs["SLOT_5"]);
        Assert.Equal("MERGER_1", (string)prefs["SLOT_1"]);
        Assert.Equal("EMPTY", (string)prefs["SLOT_2"]);
    }

    [Fact]
    public void Mergers_of_the_top_level_do_not_merge_and_before_the_merge_tutorial_only_merging_is_allowed()
    {
        // Two level-39 bags stay apart, and the second copy is still listed after the drag.
        var top = Start.Play("wait 3\ndrag World/Shelf1/Slot1 World/Shelf1/Slot2\nwait 1\nshow World/Mergers\n",
            Start.DoneWith(new { SLOT_1 = "MERGER_39", SLOT_2 = "MERGER_39", HIGHEST_MERGER = 39 }));
        Assert.NotNull(top.Output.Shown("World/Mergers/39#2"));

        // Here the merge tutorial is running, as its popup is closed first. Moving a level-2 bag
        // to an empty slot is refused, so it stays at (-2, 0).
        var (output, _) = Start.Play("wait 3\nclick Canvas/Tutorial/Popup/Close\ndrag World/Shelf1/Slot1 World/Shelf2/Slot2\nwait 0.5\nshow World/Mergers\n",
            new JObject { ["SLOT_1"] = "MERGER_2", ["SLOT_2"] = "MERGER_3" });
        Assert.StartsWith("World/Mergers/2 sprite=bag at (-2, 0)", output.Shown("World/Mergers/2"));
    }

    [Fact]
    public void Mergers_earn_their_gold_every_three_seconds_doubled_by_the_buff_and_money_is_saved_every_five()
    {
        // By 7.5 seconds, one level-3 bag has dropped a 15.0 coin that is banked. A second 15.0
        // payment follows within the next second.
        var (output, prefs) = Start.Play("wait 7.5\nshow World/Coins\nshow Canvas/Top/Money\nwait 1\nshow Canvas/Top/Money\n", Start.DoneWith(new { SLOT_1 = "MERGER_3" }));
        Assert.Equal("World/Coins/Coin(Clone) anim=Appear \"15.0\"", output.Shown("World/Coins/Coin(Clone)"));
        Assert.Contains("Canvas/Top/Money \"15.0\"", output);
        Assert.Equal("Canvas/Top/Money \"30.0\"", output.Shown("Canvas/Top/Money"));
        // The saved money is still 15.0 while the display shows 30.0, since saving runs on its own
        // five-second cycle.
        Assert.Equal("15.0", (string)prefs["MONEY_VALUE"]);

        // With the double-gold buff ending far in the future, one payment by 5.5 seconds brings
        // 30.0, and the saved 5.00 per second shows doubled as 10.0.
        var doubled = Start.Play("wait 5.5\nshow Canvas/Top\n", Start.DoneWith(new { SLOT_1 = "MERGER_3", MPS_VALUE = "5.00", DOUBLE_GOLD_BUFF_END_TIME = "12/31/2099 00:00:00" }));
        Assert.Equal("Canvas/Top/Money \"30.0\"", doubled.Output.Shown("Canvas/Top/Money"));
        Assert.Equal("Canvas/Top/MoneyPerSecond \"10.0\"", doubled.Output.Shown("Canvas/Top/MoneyPerSecond"));
    }

    [Fact]
    public void Money_per_second_follows_merges()
    {
        // The saved 4.66 is two level-2 bags at 2.33 each, the rate the box-opening test shows for
        // one. Merging them into a level-3 bag leaves 4.99, on screen and saved.
        var (output, prefs) = Start.Play("wait 3\ndrag World/Shelf1/Slot1 World/Shelf1/Slot2\nwait 0.5\nshow Canvas/Top/MoneyPerSecond\n",
            Start.DoneWith(new { SLOT_1 = "MERGER_2", SLOT_2 = "MERGER_2", MPS_VALUE = "4.66", HIGHEST_MERGER = 3 }));
        Assert.Equal("Canvas/Top/MoneyPerSecond \"4.99\"", output.Shown("Canvas/Top/MoneyPerSecond"));
        Assert.Equal("4.99", (string)prefs["MPS_VALUE"]);
    }

    [Fact]
    public void A_merge_flies_a_star_to_the_bar_and_enough_experience_raises_the_level()
    {
        // EXPERIENCE 34 is one short of level 1's 35, so this merge's star takes the player to
        // level 2.
        var (output, prefs) = Start.Play("wait 3\ndrag World/Shelf1/Slot1 World/Shelf1/Slot2\nwait 0.3\nshow Canvas/Stars\nwait 1.5\nshow Canvas/Top\nshow World/Shelf3\nshow Camera\n",
            Start.DoneWith(new { SLOT_1 = "MERGER_1", SLOT_2 = "MERGER_1", EXPERIENCE = 34, HIGHEST_MERGER = 2 }));
        // Read 0.3 seconds into its flight, the star is turned to 84 degrees on z.
        Assert.Equal("Canvas/Stars/Star1 turned (0, 0, 84) image=star", output.Shown("Canvas/Stars/Star1"));
        Assert.Equal("Canvas/Top/Level \"2\"", output.Shown("Canvas/Top/Level"));
        // One point carries over into level 2's 50, so the bar fills 1 / 50 = 0.02.
        Assert.Equal("Canvas/Top/Experience \"1 / 50\"", output.Shown("Canvas/Top/Experience"));
        Assert.Equal("Canvas/Top/ExperienceBar image=experience_bar fill=0.02", output.Shown("Canvas/Top/ExperienceBar"));
        Assert.Equal("Canvas/Top/LevelUp \"Level up!\"", output.Shown("Canvas/Top/LevelUp"));
        Assert.Equal("Canvas/Top/ExperienceParticle particle plays=1", output.Shown("Canvas/Top/ExperienceParticle"));
        // Level 2 adds only Shelf3's first slot, at y = -4.4. The camera grows to size 6.8 and
        // moves down to y = -2.7.
        Assert.Equal("World/Shelf3/Slot1 at (-2, -4.4)", output.Shown("World/Shelf3/Slot1"));
        Assert.Null(output.Shown("World/Shelf3/Slot2"));
        Assert.StartsWith("Camera camera size=6.8 at (0, -2.7, -10)", output.Shown("Camera"));
        // ACH1's saved count is 2 after the merge into level 2.
        Assert.Equal(2, (int)prefs["ACHIEVEMENT_ACHIEVED_COUNT_ACH1"]);

        // At the seeded level 37, after the dev Level button, the experience reads MAXED.
        // MPS_ALPHABET_LVL 4 puts a T after the saved 4.56.
        var top = Start.Play("wait 2.5\nclick Canvas/Dev/Level\nwait 0.5\nshow Canvas/Top\n",
            Start.DoneWith(new { LEVEL = 37, EXPERIENCE = 0, MPS_VALUE = "4.56", MPS_ALPHABET_LVL = 4 }));
        Assert.Equal("Canvas/Top/Level \"37\"", top.Output.Shown("Canvas/Top/Level"));
        Assert.Equal("Canvas/Top/Experience \"MAXED\"", top.Output.Shown("Canvas/Top/Experience"));
        Assert.Equal("Canvas/Top/MoneyPerSecond \"4.56T\"", top.Output.Shown("Canvas/Top/MoneyPerSecond"));
    }

    [Fact]
    public void A_new_highest_merger_shows_its_panel_unlocks_the_shop_and_then_the_buy_tutorial()
    {
        // MERGE_TUTORIAL_DONE is set but the buy tutorial is not. So Bag 5, the first new highest
        // merger made from two level-4 bags, starts it once its panel closes.
        var (output, prefs) = Start.Play("wait 3\ndrag World/Shelf1/Slot1 World/Shelf1/Slot2\nwait 0.5\nshow Canvas/NewMerger/Panel\nclick Canvas/NewMerger/Panel/Close\n"
            + "wait 0.1\nshow Canvas/Tutorial\nshow Canvas/Bottom/IdleBox/Time\ndrag World/Shelf1/Slot3 World/Shelf2/Slot1\nwait 1\nshow Canvas/Bottom/IdleBox/Time\n"
            + "click Canvas/Bottom/Shop\nwait 0.1\nshow Canvas/Shop/Panel/List/ShopListing(Clone)#1\nshow Canvas/Tutorial\nshow World/Mergers\n",
            new JObject { ["MERGE_TUTORIAL_DONE"] = 1, ["SLOT_1"] = "MERGER_4", ["SLOT_2"] = "MERGER_4", ["SLOT_3"] = "MERGER_1", ["SLOT_4"] = "MERGER_1", ["HIGHEST_MERGER"] = 4 });
        Assert.Contains("Canvas/NewMerger/Panel/Name \"Bag 5\"", output);
        Assert.Contains("Canvas/NewMerger/Panel/Icon image=bag", output);
        Assert.Contains("[firebase] event unlock_bag_5", output);
        // During the buy tutorial the idle timer reads 9 on both shows a second apart. The drag of
        // one level-1 bag onto the other leaves both in place.
        Assert.Contains("Canvas/Tutorial/Popup/Text \"Buy bags in the shop.\"\nCanvas/Tutorial/Hand5 image=hand", output);
        Assert.Equal(2, output.Split("Canvas/Bottom/IdleBox/Time \"9\"").Length - 1);
        Assert.Equal(2, output.LastShow("World/Mergers").Split("World/Mergers/1#").Length - 1);
        // Opening the shop ends the tutorial and saves it as done; the first listing now costs
        // 350.
        Assert.Equal("Canvas/Tutorial (inactive)", output.Shown("Canvas/Tutorial"));
        Assert.Equal("Canvas/Shop/Panel/List/ShopListing(Clone)#1/Buy/Price \"350\"", output.Shown("Canvas/Shop/Panel/List/ShopListing(Clone)#1/Buy/Price"));
        // HIGHEST_MERGER rises to 5 and ACH6's count follows it.
        Assert.Equal(5, (int)prefs["HIGHEST_MERGER"]);
        Assert.Equal(5, (int)prefs["ACHIEVEMENT_ACHIEVED_COUNT_ACH6"]);
        Assert.Equal(1, (int)prefs["BUY_MERGER_TUTORIAL_DONE"]);
    }

    [Fact]
    public void A_shop_listing_unlocks_while_the_shop_is_open_when_an_auto_merge_reaches_its_level()
    {
        // Two level-4 bags under a far-future auto-merge buff merge on their own while the shop is
        // open. The first listing reads Locked before and shows its 350 price after.
        var (output, _) = Start.Play("wait 2.2\nclick Canvas/Bottom/Shop\nwait 0.1\nshow Canvas/Shop/Panel/List/ShopListing(Clone)#1\nwait 3\nshow Canvas/Shop/Panel/List/ShopListing(Clone)#1\n",
            Start.DoneWith(new { SLOT_1 = "MERGER_4", SLOT_2 = "MERGER_4", HIGHEST_MERGER = 4, AUTO_MERGE_BUFF_END_TIME = "12/31/2099 00:00:00" }));
        Assert.Contains("Canvas/Shop/Panel/List/ShopListing(Clone)#1/Locked \"Locked\"", output);
        Assert.Contains("Canvas/Shop/Panel/List/ShopListing(Clone)#1/Buy/Price \"350\"", output.LastShow("Canvas/Shop/Panel/List/ShopListing(Clone)#1"));
    }

    [Fact]
    public void Buying_onto_a_full_shelf_shows_the_shelf_full_panel_and_keeps_the_money()
    {
        // DoneWith returns a JObject, so more prefs can be set on it before the run: money 1000
        // and a highest level of 6.
        var prefs = Start.DoneWith(FullShelf);
        prefs["MONEY_VALUE"] = "1000";
        prefs["HIGHEST_MERGER"] = 6;
        var (output, _) = Start.Play("wait 2.5\nclick Canvas/Bottom/Shop\nwait 0.1\nclick Canvas/Shop/Panel/List/ShopListing(Clone)#1/Buy\nshow Canvas/ShelfFull\nshow Canvas/Top/Money\n", prefs);
        // Buying onto six full slots opens the shelf-full panel, and the money still reads 1.00K.
        Assert.Equal("Canvas/ShelfFull/Panel/Text \"Your shelves are full!\"", output.Shown("Canvas/ShelfFull/Panel/Text"));
        Assert.Equal("Canvas/Top/Money \"1.00K\"", output.Shown("Canvas/Top/Money"));
    }
}

/*
 * Jobs 19 to 22: achievements, the gallery, offline earnings and the tutorial, played from the
 * start.
 */
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Each test drives a whole game run through Start.Play. It takes a script of wait, show, click,
/// tap, drag and focus steps plus starting prefs, and returns the printed output with the prefs
/// left at the end. A #n suffix on a path tells same-named siblings apart.
/// </summary>
public class MetaTests
{
    [Fact]
    public void Achievements_load_their_tiers_and_a_tenth_merge_makes_one_claimable_whose_claim_unlocks_its_limited_bag()
    {
        // row is the fifth listing, the one fed by the seeded ACH5 count of 9; the merge made by
        // the drag below takes it to its first tier of 10.
        const string list = "Canvas/Achievements/List/AchievementListing(Clone)", row = list + "#5";
        // The script opens the panel and claims the already claimable fourth row, then closes it.
        // It merges the two level-1 bags, dismisses the new-merger panel and reopens the list to
        // claim the fifth row. ACH1 is seeded at 20 with 3 rewards taken, and ACH4 at 30 with 1
        // taken.
        var (output, prefs) = Start.Play($"wait 2.5\nshow Canvas/Bottom/Achievements\nclick Canvas/Bottom/Achievements\nwait 0.1\nshow {list}#1\nshow {list}#4\n"
            + $"click {list}#4/Claim\nclick Canvas/Achievements/Close\nshow Canvas/Bottom/Achievements\ndrag World/Shelf1/Slot1 World/Shelf1/Slot2\n"
            + $"wait 0.5\nclick Canvas/NewMerger/Panel/Close\nshow Canvas/Bottom/Achievements\nclick Canvas/Bottom/Achievements\nshow {row}\nclick {row}/Claim\nshow {row}\nshow Canvas/Bottom/Achievements\n",
            Start.DoneWith(new
            {
                SLOT_1 = "MERGER_1", SLOT_2 = "MERGER_1", ACHIEVEMENT_ACHIEVED_COUNT_ACH5 = 9, ACHIEVEMENT_ACHIEVED_COUNT_ACH1 = 20,
                ACHIEVEMENT_RECEIVED_REWARD_COUNT_ACH1 = 3, ACHIEVEMENT_ACHIEVED_COUNT_ACH4 = 30, ACHIEVEMENT_RECEIVED_REWARD_COUNT_ACH4 = 1,
            }));
        // The first row reads COMPLETED and its button is not interactable, as ACH1 starts with
        // three rewards already received.
        Assert.Contains($"{list}#1/Description \"COMPLETED\"", output);
        Assert.Contains($"{list}#1/Claim image=reward button (not interactable)", output);
        Assert.Contains($"{list}#4/Title \"Unwrapper\"", output);
        Assert.Contains($"{list}#4/Reward \"Claim!\"", output);
        // Cutting the output at the ACH4 claim log keeps only what was printed before it, so the
        // badge is proven to show while a reward was pending.
        Assert.Contains("Canvas/Bottom/Achievements/Pending image=badge", output.Remove(output.IndexOf("reward claimed : ACH4")));
        // Before the claim, the reached tier shows its limited-bag reward, the Claim! label and a
        // full 10 / 10 bar.
        Assert.Contains($"{row}/Icon image=bag_limited", output);
        Assert.Contains($"{row}/Reward \"Claim!\"", output);
        Assert.Contains($"{row}/Bar/Text \"10 / 10\"", output);
        Assert.Contains("[firebase] event unlock_achievement_ACH5", output);
        // Shown gives the latest line for a path, so these read the row after the claim: title,
        // description and bar have moved on to the tier of 50.
        Assert.Equal($"{row}/Title \"Fuser\"", output.Shown($"{row}/Title"));
        Assert.Equal($"{row}/Description \"Merge 50 times\"", output.Shown($"{row}/Description"));
        Assert.Equal($"{row}/Bar/Text \"10 / 50\"", output.Shown($"{row}/Bar/Text"));
        // With both rewards taken, the bottom button drops its pending badge.
        Assert.DoesNotContain("Pending", output.LastShow("Canvas/Bottom/Achievements"));
        // Claiming the fifth row unlocks the level-1 limited bag and records one reward for ACH5,
        // while the earlier claim raised ACH4's received count from 1 to 2.
        Assert.Equal(1, (int)prefs["MERGER_UNLOCKED_1"]);
        Assert.Equal(1, (int)prefs["ACHIEVEMENT_RECEIVED_REWARD_COUNT_ACH5"]);
        Assert.Equal(2, (int)prefs["ACHIEVEMENT_RECEIVED_REWARD_COUNT_ACH4"]);

        // Merging two level-38 bags, with 38 as the seeded highest level, sets ACH7's count to 1.
        var top = Start.Play("wait 2.5\ndrag World/Shelf1/Slot1 World/Shelf1/Slot2\nwait 0.5\n", Start.DoneWith(new { SLOT_1 = "MERGER_38", SLOT_2 = "MERGER_38", HIGHEST_MERGER = 38 }));
        Assert.Equal(1, (int)top.Prefs["ACHIEVEMENT_ACHIEVED_COUNT_ACH7"]);
    }

    [Fact]
    public void Gallery_pages_icons_and_the_model_popup_that_turns_opens_closes_and_steps_between_unlocked_bags()
    {
        // With the highest merger at 3, the script clicks the locked fourth icon, opens the second
        // bag, taps the 3D model twice and drags it. It then steps back to bag 1, closes the popup
        // and pages right.
        var (output, _) = Start.Play("wait 2.5\nclick Canvas/Bottom/Gallery\nwait 0.1\nshow Canvas/Gallery/Normal\nclick Canvas/Gallery/Normal/Icon4\n"
            + "show Canvas/Gallery/NormalPopup\nclick Canvas/Gallery/Normal/Icon2\nwait 0.5\nshow Canvas/Gallery/NormalPopup\nshow Canvas/Gallery/Normal/Right\n"
            + "show Camera/NormalModel\ntap Camera/NormalModel/bag(Clone)\nwait 0.2\nshow Camera/NormalModel\ntap Camera/NormalModel/bag(Clone)\nwait 0.2\n"
            + "drag Camera/NormalModel/bag(Clone) World/Shelf1/Slot3\nshow Camera/NormalModel\nclick Canvas/Gallery/NormalPopup/Previous\n"
            + "show Canvas/Gallery/NormalPopup\nclick Canvas/Gallery/NormalPopup/Close\nshow Canvas/Gallery/NormalTab\nclick Canvas/Gallery/Normal/Right\n"
            + "show Canvas/Gallery/Normal\n", Start.DoneWith(new { HIGHEST_MERGER = 3 }));
        // Icons up to the highest level show the bag and later ones a silhouette; the trailing
        // newline makes image=bag match only that exact value.
        Assert.Contains("Canvas/Gallery/Normal/Icon3/Image image=bag\n", output);
        Assert.Contains("Canvas/Gallery/Normal/Icon4/Image image=bag_silhouette\n", output);
        Assert.Contains("Canvas/Gallery/Normal/Icon9/Level \"9\"", output);
        Assert.Contains("Canvas/Gallery/Normal/Right image=button button", output);
        // Clicking the locked fourth icon leaves the popup inactive, while opening bag 2 hides the
        // page's Right arrow.
        Assert.Contains("Canvas/Gallery/NormalPopup (inactive)", output);
        Assert.Contains("Canvas/Gallery/NormalPopup/Name \"Bag 2\"", output);
        Assert.Contains("Canvas/Gallery/Normal/Right (inactive)", output);
        // Taps on the model play Open and then Close, and the model's turns are logged through the
        // script's three shows of Camera/NormalModel.
        Assert.Contains("Camera/NormalModel turned (0, 30, 0)", output);
        Assert.Contains("Camera/NormalModel/bag(Clone) anim=Open", output);
        Assert.Contains("Camera/NormalModel turned (0, 170, 0)", output);
        Assert.Contains("Camera/NormalModel/bag(Clone) anim=Close", output);
        // Previous steps from bag 2 to bag 1, and at the first bag the popup no longer lists a
        // Previous button.
        Assert.Equal("Canvas/Gallery/NormalPopup/Name \"Bag 1\"", output.Shown("Canvas/Gallery/NormalPopup/Name"));
        Assert.DoesNotContain("Previous", output.LastShow("Canvas/Gallery/NormalPopup"));
        // Closing the popup returns to the tab.
        Assert.Equal("Canvas/Gallery/NormalTab image=button button", output.Shown("Canvas/Gallery/NormalTab"));
        // Icon1 on the second page is level 10, so page one holds levels 1 to 9, with its Icon9
        // reading 9. A Left arrow appears once past page one.
        Assert.Equal("Canvas/Gallery/Normal/Icon1/Level \"10\"", output.Shown("Canvas/Gallery/Normal/Icon1/Level"));
        Assert.Equal("Canvas/Gallery/Normal/Left image=button button", output.Shown("Canvas/Gallery/Normal/Left"));
    }

    [Fact]
    public void Special_gallery_shows_the_facebook_bag_once_logged_in_and_the_toggle_puts_limited_bags_on_the_rack()
    {
        // Four Right clicks step from the first special page to the fifth, where Icon4 is the
        // Facebook bag.
        const string fifthPage = "click Canvas/Gallery/Special/Right\nclick Canvas/Gallery/Special/Right\nclick Canvas/Gallery/Special/Right\nclick Canvas/Gallery/Special/Right\n";
        // The run views the bag while logged out, turns the rack toggle off and checks the rack.
        // It then logs in through the Facebook button, closes Canvas/Achievements and returns to
        // the fifth page. RACK_LIMITED_ON=1 starts the toggle on, and MERGER_UNLOCKED_1 marks
        // level 1's limited bag as unlocked.
        var (output, prefs) = Start.Play("wait 2.5\nclick Canvas/Bottom/Gallery\nclick Canvas/Gallery/SpecialTab\nwait 0.1\nshow Canvas/Gallery/Special/Icon2\n"
            + "show Canvas/Gallery/LimitedOnRack\n" + fifthPage + "show Canvas/Gallery/Special/Icon4\nclick Canvas/Gallery/Special/Icon4\nshow Canvas/Gallery/SpecialPopup\n"
            + "click Canvas/Gallery/LimitedOnRack\nclick Canvas/Gallery/Close\nshow World/Mergers\nclick Canvas/Bottom/Facebook\nclick Canvas/FacebookLogin/Login\n"
            + "wait 0.1\nclick Canvas/Achievements/Close\nclick Canvas/Bottom/Gallery\n" + fifthPage + "show Canvas/Gallery/Special/Icon4\n"
            + "click Canvas/Gallery/Special/Icon4\nshow Canvas/Gallery/SpecialPopup\n",
            Start.DoneWith(new { HIGHEST_MERGER = 3, SLOT_1 = "MERGER_1", SLOT_2 = "MERGER_2", MERGER_UNLOCKED_1 = 1, RACK_LIMITED_ON = 1 }));
        Assert.Contains("Canvas/Gallery/Special/Icon2/Image image=bag_silhouette", output);
        Assert.Contains("Canvas/Gallery/LimitedOnRack image=toggle toggle on", output);
        // Logged out, the Facebook bag is a silhouette and clicking it keeps the popup inactive.
        Assert.Contains("Canvas/Gallery/Special/Icon4/Image image=bag_silhouette", output);
        Assert.Contains("Canvas/Gallery/SpecialPopup (inactive)", output);
        // With the toggle off, both rack bags use the plain sprite and the pref is saved as 0; the
        // trailing space stops bag from also matching bag_limited.
        Assert.StartsWith("World/Mergers/1 sprite=bag ", output.Shown("World/Mergers/1"));
        Assert.StartsWith("World/Mergers/2 sprite=bag ", output.Shown("World/Mergers/2"));
        Assert.Equal(0, (int)prefs["RACK_LIMITED_ON"]);
        // After login the icon shows the limited image with FB as its level, and the popup opens
        // named Facebook Bag.
        Assert.Equal("Canvas/Gallery/Special/Icon4/Image image=bag_limited", output.Shown("Canvas/Gallery/Special/Icon4/Image"));
        Assert.Equal("Canvas/Gallery/Special/Icon4/Level \"FB\"", output.Shown("Canvas/Gallery/Special/Icon4/Level"));
        Assert.Equal("Canvas/Gallery/SpecialPopup/Name \"Facebook Bag\"", output.Shown("Canvas/Gallery/SpecialPopup/Name"));

        // In a fresh run the toggle is off by default. Turning it on swaps only level 1, the one
        // unlocked limited bag, to its limited sprite, and level 2 stays plain.
        var limited = Start.Play("wait 2.5\nclick Canvas/Bottom/Gallery\nclick Canvas/Gallery/LimitedOnRack\nclick Canvas/Gallery/Close\nshow World/Mergers\n",
            Start.DoneWith(new { SLOT_1 = "MERGER_1", SLOT_2 = "MERGER_2", MERGER_UNLOCKED_1 = 1 }));
        Assert.StartsWith("World/Mergers/1 sprite=bag_limited", limited.Output.Shown("World/Mergers/1"));
        Assert.StartsWith("World/Mergers/2 sprite=bag ", limited.Output.Shown("World/Mergers/2"));
    }

    [Fact]
    public void Offline_earnings_welcome_back_with_the_time_away_and_double_by_ad_and_leaving_schedules_the_reminder()
    {
        // Ago writes a time some hours back in the invariant culture, the same format SecondsAgo
        // parses when the saved stamps are checked.
        string Ago(int hours) => DateTime.Now.AddHours(-hours).ToString(CultureInfo.InvariantCulture);
        double SecondsAgo(JToken saved) => (DateTime.Now - DateTime.Parse((string)saved, CultureInfo.InvariantCulture)).TotalSeconds;
        // The player was offline from one hour ago after last claiming two hours ago, at a saved
        // rate of 10.0 per second. The script doubles the payout by ad, then loses and regains
        // focus.
        var (output, prefs) = Start.Play("wait 2.5\nshow Canvas/OfflineEarning\nshow Canvas/Top/Money\nclick Canvas/OfflineEarning/Panel/DoubleIt/Double\n"
            + "wait 1\nshow Canvas/OfflineEarning\nshow Canvas/Top/Money\nfocus off\nfocus on\n",
            Start.DoneWith(new { MPS_VALUE = "10.0", LAST_OFFLINE_SHUTDOWN_TIME = Ago(1), LAST_OFFLINE_CLAIM_TIME = Ago(2) }));
        // The welcome panel offers 34.2K and the top money already shows it, so the payout is
        // added on arrival.
        Assert.Contains("Canvas/OfflineEarning/Panel/Amount \"34.2K\"", output);
        Assert.Contains("Canvas/OfflineEarning/Panel/Title \"Welcome Back!\"", output);
        Assert.Contains("Canvas/OfflineEarning/Panel/DoubleIt/Double image=button button", output);
        Assert.Contains("Canvas/Top/Money \"34.2K\"", output);
        // The double changes the title and shows 68.4K, twice 34.2K. It hides both the DoubleIt
        // and LetsGo buttons and raises the money to match.
        Assert.Equal("Canvas/OfflineEarning/Panel/Title \"You've doubled your coins!\"", output.Shown("Canvas/OfflineEarning/Panel/Title"));
        Assert.Equal("Canvas/OfflineEarning/Panel/Amount \"68.4K\"", output.Shown("Canvas/OfflineEarning/Panel/Amount"));
        Assert.DoesNotContain("DoubleIt", output.LastShow("Canvas/OfflineEarning"));
        Assert.DoesNotContain("LetsGo", output.LastShow("Canvas/OfflineEarning"));
        Assert.Equal("Canvas/Top/Money \"68.4K\"", output.Shown("Canvas/Top/Money"));
        // Both timestamps end within 30 seconds of the present, so the run has reset them.
        Assert.InRange(SecondsAgo(prefs["LAST_OFFLINE_CLAIM_TIME"]), 0, 30);
        Assert.InRange(SecondsAgo(prefs["LAST_OFFLINE_SHUTDOWN_TIME"]), 0, 30);
        // Losing focus schedules notification 99999 eight hours out, offering 72.0K, and regaining
        // focus cancels it.
        Assert.Contains("[notifications] 99999 scheduled in 08:00:00: Get 72.0K coins now! | You have earned 72.0K coins. Collect them now.", output);
        Assert.Contains("[notifications] 99999 cancelled", output);

        // Away five hours since a claim six hours back, the payout stops at 72.0K, the same figure
        // as the reminder. LetsGo takes it without an ad.
        var capped = Start.Play("wait 2.5\nshow Canvas/OfflineEarning/Panel/Amount\nclick Canvas/OfflineEarning/Panel/LetsGo\nfocus on\nwait 0.5\nshow Canvas/Top/Money\n", Start.DoneWith(new { MPS_VALUE = "10.0", LAST_OFFLINE_SHUTDOWN_TIME = Ago(5), LAST_OFFLINE_CLAIM_TIME = Ago(6) }));
        Assert.Equal("Canvas/OfflineEarning/Panel/Amount \"72.0K\"", capped.Output.Shown("Canvas/OfflineEarning/Panel/Amount"));
        Assert.Equal("Canvas/Top/Money \"72.0K\"", capped.Output.Shown("Canvas/Top/Money"));
    }

    [Fact]
    public void First_launch_plays_the_merge_tutorial_through()
    {
        // No prefs are given, so the run is a first launch. The script follows each tutorial step
        // and tries the Upgrades button on the way.
        var (output, prefs) = Start.Play("wait 3.5\nshow Canvas/Tutorial/Popup/Text\nshow Canvas/Top\nclick Canvas/Tutorial/Popup/Close\nwait 1\n"
            + "show Canvas/Tutorial\ntap World/Shelf1/Slot2\nwait 0.5\nshow Canvas/Tutorial\nclick Canvas/Bottom/Upgrades\n"
            + "click Canvas/Bottom/IdleBox\nwait 10\nshow Canvas/Tutorial\nwait 1\nshow Canvas/Bottom/IdleBox/Time\ntap World/Shelf2/Slot1\nwait 0.5\nshow Canvas/Tutorial\n"
            + "drag World/Shelf2/Slot1 World/Shelf1/Slot2\nwait 2\nshow Canvas/Tutorial\nshow Canvas/Top\nshow Canvas/Bottom/Upgrades\n"
            + "click Canvas/NewMerger/Panel/Close\ndrag World/Shelf1/Slot2 World/Shelf1/Slot1\nwait 0.5\nshow World/Mergers\n");
        // While the tutorial runs, the top bar is hidden and not interactable.
        Assert.Contains("Canvas/Tutorial/Popup/Text \"Welcome! Let's fill the shelves with bags.\"", output);
        Assert.Contains("Canvas/Top alpha=0 (not interactable)", output);
        // Each step's popup text is printed directly above its hand and highlight lines, so each
        // assert pins the text and pointer together.
        Assert.Contains("Canvas/Tutorial/Popup/Text \"Tap the box to open it.\"\nCanvas/Tutorial/Hand1 image=hand", output);
        Assert.Contains("Canvas/Tutorial/Popup/Text \"Tap the idle box to get the next box sooner.\"\nCanvas/Tutorial/IdleBox image=highlight\nCanvas/Tutorial/Hand2 image=hand", output);
        Assert.DoesNotContain("click Canvas/Bottom/IdleBox ignored", output);
        // The Upgrades click is refused as not active, while the highlighted idle box click goes
        // through.
        Assert.Contains("click Canvas/Bottom/Upgrades ignored: not active", output);
        Assert.Contains("Canvas/Tutorial/Popup/Text \"Open the new box too.\"\nCanvas/Tutorial/Hand1 image=hand", output);
        // A second after the new-box step, the idle box timer still reads 10.
        Assert.Equal("Canvas/Bottom/IdleBox/Time \"10\"", output.Shown("Canvas/Bottom/IdleBox/Time"));
        Assert.Contains("Canvas/Tutorial/Popup/Text \"Drag one bag onto the other to merge them.\"\nCanvas/Tutorial/Hand4 image=hand", output);
        // After the merge step the popup is gone, the top bar is back at full alpha, Upgrades is
        // enabled and MERGE_TUTORIAL_DONE is saved.
        Assert.DoesNotContain("Canvas/Tutorial/Popup", output.LastShow("Canvas/Tutorial"));
        Assert.Equal("Canvas/Top alpha=1", output.Shown("Canvas/Top"));
        Assert.Equal("Canvas/Bottom/Upgrades image=button button", output.Shown("Canvas/Bottom/Upgrades"));
        Assert.Equal(1, (int)prefs["MERGE_TUTORIAL_DONE"]);
        // The drag after the tutorial leaves a level-2 bag drawn at (-2, 0), Shelf1/Slot1's
        // position, with slot 2 saved as MERGER_2.
        Assert.StartsWith("World/Mergers/2 sprite=bag at (-2, 0)", output.Shown("World/Mergers/2"));
        Assert.Equal("MERGER_2", (string)prefs["SLOT_2"]);
    }
}

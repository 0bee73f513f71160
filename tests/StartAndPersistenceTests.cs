/*
 * Jobs 1 to 3: loading, the game data, and what a restart keeps.
 */
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Tests that launch the game through Start.Play with scripted commands, then check the lines that
/// `show` printed or the prefs saved on exit. The restart test runs two processes and feeds the
/// prefs saved by the first into the second, so anything restored must have gone through the prefs
/// file.
/// </summary>
public class StartAndPersistenceTests
{
    [Fact]
    public void Loading_fills_its_bar_then_opens_the_game_scene_and_the_services_live_on()
    {
        // The first `show Loading` at one second catches the bar mid-fill. The second, 1.1 seconds
        // later, sees "Entering Game". The third finds Loading gone, and the services are shown
        // after that.
        var (output, _) = Start.Play("wait 1\nshow Loading\nwait 1.1\nshow Loading/Percent\nwait 0.1\nshow Loading\n"
            + "show Purchaser\nshow PurchasingEventHandler\nshow Facebook\nshow Firebase\nshow Canvas/Top/Level\n");
        Assert.Equal("Loading/Bar image=bar fill=0.48", output.Shown("Loading/Bar"));
        // Contains is needed here because Shown returns only the last Loading/Percent line, which
        // comes from the later show.
        Assert.Contains("Loading/Percent \"48%\"", output);
        Assert.Equal("Loading/Percent \"Entering Game\"", output.Shown("Loading/Percent"));
        Assert.Contains("no object Loading", output);
        foreach (var service in new[] { "Purchaser", "PurchasingEventHandler", "Facebook", "Firebase" })
            Assert.Equal(service, output.Shown(service));
        Assert.Equal("Canvas/Top/Level \"1\"", output.Shown("Canvas/Top/Level"));
    }

    [Fact]
    public void Databases_load_mergers_with_their_art_achievements_and_camera_positions()
    {
        // Start.Done skips both tutorials, and the 2.5-second wait lets loading finish before the
        // click.
        var (output, _) = Start.Play("wait 2.5\nclick Canvas/Bottom/Achievements\nwait 0.1\nshow Canvas/Achievements/List\nshow Camera\n", Start.Done);
        Assert.Contains("Bag 39 G : 72.4T G/s : 24.1T", output);
        Assert.DoesNotContain("not found", output);
        Assert.Equal("Canvas/Achievements/List/AchievementListing(Clone)#7/Description \"Get 1 level 39 bags\"",
            output.Shown("Canvas/Achievements/List/AchievementListing(Clone)#7/Description"));
        Assert.StartsWith("Camera camera size=6 at (0, -1.6, -10)", output.Shown("Camera"));
    }

    [Fact]
    public void A_restart_restores_the_shelves_and_the_player_state()
    {
        var prefs0 = Start.Done;
        prefs0["SLOT_6"] = "SURPRISE_4";
        prefs0["MONEY_VALUE"] = "1.23";
        prefs0["MONEY_ALPHABET_LVL"] = 4;
        // The first run taps Slot2 and then clicks the level button, saving its state in the
        // prefs.
        var first = Start.Play("wait 13\ntap World/Shelf1/Slot2\nwait 10\nclick Canvas/Dev/Level\nwait 1\n", prefs0);
        Assert.Equal("MERGER_1", (string)first.Prefs["SLOT_2"]);
        Assert.Equal("NORMAL_1", (string)first.Prefs["SLOT_3"]);
        Assert.Equal("SURPRISE_4", (string)first.Prefs["SLOT_6"]);

        // Only first.Prefs carries state into this second process.
        var (output, prefs) = Start.Play("wait 2.5\nshow World/Mergers\nshow World/Boxes\nshow Canvas/Top\n", first.Prefs);
        Assert.StartsWith("World/Mergers/1#1 sprite=bag at (0, 0)", output.Shown("World/Mergers/1#1"));
        Assert.Equal("World/Boxes/Box(Clone)#1 sprite=box_normal at (2, 0)", output.Shown("World/Boxes/Box(Clone)#1"));
        Assert.Equal("World/Boxes/Box(Clone)#2 sprite=box_surprise at (2, -2.2)", output.Shown("World/Boxes/Box(Clone)#2"));
        Assert.Equal("Canvas/Top/Level \"2\"", output.Shown("Canvas/Top/Level"));
        Assert.Equal("Canvas/Top/MoneyPerSecond \"1.00\"", output.Shown("Canvas/Top/MoneyPerSecond"));
        Assert.Equal("Canvas/Top/Money \"1.23T\"", output.Shown("Canvas/Top/Money"));
        Assert.Equal("NORMAL_1", (string)prefs["SLOT_3"]);
    }
}

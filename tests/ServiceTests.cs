/*
 * Jobs 23 to 30: sound settings, Facebook, analytics, ads, screenshots, the camera, the cursor and
 * the developer tools, played from the start.
 */
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Each test drives the game through Start.Play, a script of wait, show, click, drag and tap steps.
/// The tests then check the printed output and the saved prefs that Play returns. Start.Done and
/// Start.DoneWith supply the starting prefs.
/// </summary>
public class ServiceTests
{
    [Fact]
    public void Sound_toggles_save_the_mute_and_set_the_mixer_which_the_next_start_applies()
    {
        // "show Managers" before and after MuteMusic records the music volume going from 0 to -80.
        // Clicking MuteSound twice leaves the effects volume at 0.
        var first = Start.Play("wait 2.5\nshow Managers\nclick Canvas/Top/Settings\nwait 0.1\nclick Canvas/Settings/MuteMusic\nshow Managers\n"
            + "click Canvas/Settings/MuteSound\nclick Canvas/Settings/MuteSound\n", Start.Done);
        Assert.Contains("Managers mixer bgmVolume=0 sfxVolume=0", first.Output);
        Assert.Contains("Managers mixer bgmVolume=-80 sfxVolume=0", first.Output);
        // Mute flags are saved as the integers 1 and 0.
        Assert.Equal(1, (int)first.Prefs["BGM_MUTED"]);
        Assert.Equal(0, (int)first.Prefs["SFX_MUTED"]);

        // SFX_MUTED is set by hand rather than by a click, which proves that start-up reads the
        // saved flags into both the mixer and the toggles.
        first.Prefs["SFX_MUTED"] = 1;
        var next = Start.Play("wait 2.5\nshow Managers\nclick Canvas/Top/Settings\nwait 0.1\nshow Canvas/Settings\n", first.Prefs);
        // Shown gives the latest line printed for a path. Contains checks any line printed during
        // the run.
        Assert.Equal("Managers mixer bgmVolume=-80 sfxVolume=-80", next.Output.Shown("Managers"));
        Assert.Equal("Canvas/Settings/MuteMusic image=toggle toggle on", next.Output.Shown("Canvas/Settings/MuteMusic"));
        Assert.Equal("Canvas/Settings/MuteSound image=toggle toggle on", next.Output.Shown("Canvas/Settings/MuteSound"));
    }

    [Fact]
    public void Facebook_login_swaps_the_login_panel_for_achievements_and_share_invite_and_logout_reach_the_sdk()
    {
        var (output, prefs) = Start.Play("wait 2.5\nclick Canvas/Bottom/Facebook\nclick Canvas/FacebookLogin/Login\nwait 0.1\nshow Canvas/Bottom/Facebook\n"
            + "show Canvas/FacebookLogin\nshow Canvas/Achievements/Close\nclick Canvas/Achievements/Close\nclick Canvas/Top/Settings\nclick Canvas/Settings/Share\n"
            + "click Canvas/Settings/Invite\nclick Canvas/Settings/Logout\nwait 0.1\n", Start.Done);
        // Login asks for the public_profile and email permissions.
        Assert.Contains("[facebook] logged in with public_profile, email", output);
        Assert.Contains("RESULT : True", output);
        // After login the login panel is inactive, the achievements window is open, and the bottom
        // Facebook button prints no image line.
        Assert.Contains("Canvas/FacebookLogin (inactive)", output);
        Assert.Contains("Canvas/Achievements/Close image=button button", output);
        Assert.DoesNotContain("Canvas/Bottom/Facebook image", output);
        Assert.Contains("[facebook] shared https://play.google.com/store/apps/details?id=com.calsaza.city_cat_rescue_match_3 \"Come & Play the Game!\"", output);
        Assert.Contains("[facebook] app request \"City Cat Rescue: Match 3\"", output);
        Assert.Contains("[facebook] logged out", output);
        // FACEBOOK_LOGGED_IN stays 1 after the logout click, and the next start keeps the bottom
        // Facebook button inactive.
        Assert.Equal(1, (int)prefs["FACEBOOK_LOGGED_IN"]);

        var again = Start.Play("wait 2.5\nshow Canvas/Bottom/Facebook\n", prefs);
        Assert.Contains("Canvas/Bottom/Facebook (inactive)", again.Output);
    }

    [Fact]
    public void Analytics_log_the_app_open_and_merger_unlocks_and_messaging_subscribes_its_topics()
    {
        // Dragging one level-1 merger onto the other produces level 2, which is logged as
        // unlock_bag_2.
        var (output, _) = Start.Play("wait 3\ndrag World/Shelf1/Slot1 World/Shelf1/Slot2\nwait 0.5\n", Start.DoneWith(new { SLOT_1 = "MERGER_1", SLOT_2 = "MERGER_1" }));
        Assert.Contains("[firebase] event app_open", output);
        Assert.Contains("[firebase] subscribed to news", output);
        Assert.Contains("Subscribe news completed", output);
        Assert.Contains("[firebase] event unlock_bag_2", output);
    }

    [Fact]
    public void Ads_load_the_banner_hidden_and_the_interstitial_and_a_rewarded_ad_shows_over_the_loading_canvas()
    {
        // AdLoading is shown right after Watch is clicked and is inactive again 0.5 seconds later,
        // once the rewarded ad has shown.
        var (output, _) = Start.Play("wait 2.5\nclick Canvas/Bottom/AutoMerge\nclick Canvas/AutoMerge/Watch\nshow Canvas/AdLoading\nwait 0.5\nshow Canvas/AdLoading\n", Start.Done);
        Assert.Contains("[ads] banner banner-main hidden", output);
        Assert.Contains("[ads] banner banner-main loaded", output);
        Assert.Contains("Interstitial load successful: LEVEL_UP", output);
        Assert.Contains("Canvas/AdLoading image=panel", output);
        Assert.Contains("[ads] rewarded ad rewarded-auto_merge shown", output);
        Assert.Contains("[firebase] event rewarded_ads_impression_AUTO_MERGE", output);
        Assert.Equal("Canvas/AdLoading (inactive)", output.Shown("Canvas/AdLoading"));
    }

    [Fact]
    public void Screenshot_asks_for_permission_first_then_hides_the_bars_flashes_saves_and_restores()
    {
        // Screenshot is clicked twice: the first click asks for gallery permission, and the second
        // takes the shot, which hides the top bar and shows the watermark.
        var (output, _) = Start.Play("wait 2.5\nclick Canvas/Top/Screenshot\nclick Canvas/Top/Screenshot\nshow Canvas/Top\nshow Canvas/Watermark\nwait 0.04\n"
            + "show Canvas/Flash\nwait 0.4\nshow Canvas/Flash\nshow Canvas/Watermark\nshow Canvas/Top/Level\nshow Canvas/Tutorial\n", Start.Done);
        Assert.Contains("[gallery] permission granted", output);
        Assert.Contains("Canvas/Top (inactive)", output);
        Assert.Contains("Canvas/Watermark \"Made with Merge\"", output);
        // The saved image takes the default 1080x1920 screen size.
        Assert.Contains("[gallery] saved Screenshot 1.png (1080x1920) to Handbag Merge 3", output);
        Assert.Contains("Canvas/Flash image=flash", output);
        // The flash prints once while on and once inactive. The bars, level text and tutorial
        // state come back as they were.
        Assert.Equal("Canvas/Flash (inactive)", output.Shown("Canvas/Flash"));
        Assert.Equal("Canvas/Watermark (inactive)", output.Shown("Canvas/Watermark"));
        Assert.Equal("Canvas/Top/Level \"1\"", output.Shown("Canvas/Top/Level"));
        Assert.Equal("Canvas/Tutorial (inactive)", output.Shown("Canvas/Tutorial"));
    }

    /// <summary>
    /// 1080x1440 is 4:3 and 1080x2340 is 19.5:9, so each case reaches its own shape's end position.
    /// The 4:3 end matches the level-1 4:3 camera data.
    /// </summary>
    [Theory]
    [InlineData("1080x1440", "size=5.92 at (0, -0.14, -10)", "size=5.2 at (0, -1.3, -10)")]
    [InlineData("1080x2340", "size=6.08 at (0, -0.22, -10)", "size=6.8 at (0, -2.1, -10)")]
    public void Camera_eases_to_the_place_of_the_screen_shape_and_blits_through_the_mask(string screen, string midway, string end)
    {
        var (output, _) = Start.Play("wait 2.2\nshow Camera\nwait 1\nshow Camera\n", Start.Done, screen);
        // The trailing "\n" pins the count at 3, because "blits=3" alone would also match
        // "blits=33". The extra second adds 30 blits.
        Assert.Contains($"Camera camera {midway} blits=3\n", output);
        Assert.StartsWith($"Camera camera {end} blits=33", output.Shown("Camera"));
    }

    [Fact]
    public void Cursor_follows_the_pointer()
    {
        var (output, _) = Start.Play("wait 3\ntap World/Shelf1/Slot3\nshow Canvas/Cursor\n", Start.Done);
        // After the tap the cursor sits at the tapped point and shows its cursor_up sprite.
        Assert.Equal("Canvas/Cursor image=cursor_up at (860, 1216)", output.Shown("Canvas/Cursor"));
    }

    [Fact]
    public void Developer_tools_add_money_experience_and_levels_in_a_development_build()
    {
        // The Dev panel exists only in a development build, as its Build label states. The money,
        // level and experience clicks each change the top bar.
        var (output, prefs) = Start.Play("wait 2.5\nshow Canvas/Dev/Build\nclick Canvas/Dev/Money\nclick Canvas/Dev/Level\nclick Canvas/Dev/Experience\n"
            + "click Canvas/Dev/GC\nwait 0.1\nshow Canvas/Top\nshow Canvas/Version\nshow Canvas/Cursor\n", Start.Done);
        Assert.Equal("Canvas/Dev/Build \"Development build\"", output.Shown("Canvas/Dev/Build"));
        Assert.Equal("Canvas/Top/Money \"1.00M\"", output.Shown("Canvas/Top/Money"));
        Assert.Equal("Canvas/Top/Experience \"10 / 50\"", output.Shown("Canvas/Top/Experience"));
        Assert.Equal("Canvas/Top/Level \"2\"", output.Shown("Canvas/Top/Level"));
        Assert.Equal("Canvas/Version \"1.0\"", output.Shown("Canvas/Version"));
        Assert.NotNull(output.Shown("Canvas/Cursor"));
        // The developer clicks also advance ACH1 to a count of 2.
        Assert.Equal(2, (int)prefs["ACHIEVEMENT_ACHIEVED_COUNT_ACH1"]);
    }
}

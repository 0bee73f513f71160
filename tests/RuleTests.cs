/*
 * The rules the jobs rest on, called directly: achievement tiers, number text, coloured log text,
 * the event dictionaries, swipes, timers, experience needed, and the tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one at a time, so these never overlap with others in
/// Engine over PlayerPrefs and scene objects.
/// </summary>
[Collection("Engine")]
public class RuleTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so InProcess.Ready runs before each one.
    /// </summary>
    public RuleTests() => InProcess.Ready();

    /// <summary>
    /// MergeAchievement builds the ACH5 merge achievement from JSON, with names One to Three and
    /// reward levels 1 to 3 for its tiers. The {0} in the description takes the current tier's
    /// required count.
    /// </summary>
    static Achievement MergeAchievement(params int[] required) => JsonUtility.FromJson<Achievement>(new JObject
    {
        ["type"] = (int)Achievement.AchievementType.Merge, ["id"] = "ACH5", ["name"] = new JArray("One", "Two", "Three"),
        ["description"] = "Merge {0} times", ["requiredCount"] = new JArray(required), ["rewardMergersLevel"] = new JArray(1, 2, 3),
    }.ToString());

    [Fact]
    public void Achievement_fires_once_on_the_crossing_increment_and_set_count_never_lowers()
    {
        var achievement = MergeAchievement(10, 50, 100);
        achievement.Initialise();
        int achieved = 0;
        achievement.Subscribe_OnAchieved((s, a) => achieved++);
        // Adding 7 then 3 crosses 10 on the second call, and the third call, to 12, crosses
        // nothing. So the handler runs once and the total 12 is saved.
        achievement.IncreaseCount(7);
        achievement.IncreaseCount(3);
        achievement.IncreaseCount(2);
        Assert.Equal(1, achieved);
        Assert.Equal(12, PlayerPrefs.GetInt("ACHIEVEMENT_ACHIEVED_COUNT_ACH5"));

        // SetCount(5) below 12 is ignored. SetCount(20) raises the count without firing, as 20 is
        // under the next tier of 50.
        achievement.SetCount(5);
        Assert.Equal(12, achievement.AchievedCount);
        achievement.SetCount(20);
        Assert.Equal(20, achievement.AchievedCount);
        Assert.Equal(1, achieved);
    }

    [Fact]
    public void Achievement_claim_below_the_requirement_does_nothing_and_a_met_next_tier_is_claimable_at_once()
    {
        var achievement = MergeAchievement(10, 50, 100);
        achievement.Initialise();
        int achieved = 0, claimed = 0;
        achievement.Subscribe_OnAchieved((s, a) => achieved++);
        achievement.Subscribe_OnRewardClaimed((s, a) => claimed = a.rewardMergerLevel);
        // At 9 of 10, a claim changes nothing and raises no claim event.
        achievement.IncreaseCount(9);
        achievement.ReceiveReward();
        Assert.Equal(0, achievement.ReceivedRewardCount);
        Assert.Equal(0, claimed);

        // Adding 51 takes the count to 60, past 10 and 50, and the achieved handler runs for each
        // tier crossed. The first claim pays tier one's reward level 1.
        achievement.IncreaseCount(51);
        achievement.ReceiveReward();
        Assert.Equal(1, claimed);
        Assert.Equal(2, achieved);
        // After that claim tier two is already met, so a reward stays pending. The text moves to
        // the second name, with 50 in the description.
        Assert.True(achievement.RewardIsPending);
        Assert.Equal("Two", achievement.Name);
        Assert.Equal("Merge 50 times", achievement.Description);

        // Claiming tier two, reaching 160 and claiming tier three uses every reward. The
        // description becomes COMPLETED, the name stays on the last tier and 3 claims are saved.
        achievement.ReceiveReward();
        achievement.IncreaseCount(100);
        achievement.ReceiveReward();
        Assert.True(achievement.AllRewardClaimed);
        Assert.Equal("COMPLETED", achievement.Description);
        Assert.Equal("Three", achievement.Name);
        Assert.Equal(3, PlayerPrefs.GetInt("ACHIEVEMENT_RECEIVED_REWARD_COUNT_ACH5"));
    }

    /// <summary>
    /// Values keep three significant digits, cut rather than rounded, so 3.456 gives 3.45, and
    /// 12345 is 12.3 with K. At 1.23e27 the text falls back to exponent form.
    /// </summary>
    [Theory]
    [InlineData(3.456, "3.45")]
    [InlineData(99.95, "99.9")]
    [InlineData(100, "100")]
    [InlineData(12345, "12.3K")]
    [InlineData(1.5e24, "1.50Sp")]
    [InlineData(1.23e27, "1.23E+27")]
    public void Number_text_keeps_three_digits_truncated_with_a_suffix(double value, string text) =>
        Assert.Equal(text, value.ToString_0GC());

    [Fact]
    public void Number_text_helpers_give_the_suffix_level_and_digits()
    {
        // Passing false drops the suffix. Suffix names the thousands step: M for 2.5 million, none
        // below 1000, Ot at 1e27 and none again at 1e30. NumberLevel counts the steps, so 2.5
        // million is 2.
        Assert.Equal("12.3", 12345d.ToString_0GC(false));
        Assert.Equal("M", 2500000d.Suffix());
        Assert.Equal("", 999d.Suffix());
        Assert.Equal("Ot", 1e27.Suffix());
        Assert.Equal("", 1e30.Suffix());
        Assert.Equal(2, 2500000d.NumberLevel());
        // GetFirstNDecimal(2) reads 0.29's first two decimals as 29. GetDigitAtNPosition counts
        // from the right starting at 1, so position 2 of 4567 is 6 and position 0 gives 0.
        Assert.Equal(29, 0.29.GetFirstNDecimal(2));
        Assert.Equal(0, 0.29.GetFirstNDecimal(0));
        Assert.Equal(6, 4567.GetDigitAtNPosition(2));
        Assert.Equal(0, 4567.GetDigitAtNPosition(0));
        // GetIntegerChar covers single digits only; 10 gives an empty string.
        Assert.Equal("7", DigitString.GetIntegerChar(7));
        Assert.Equal("", DigitString.GetIntegerChar(10));
    }

    [Fact]
    public void Coloured_text_pads_missing_colours_with_black_and_trims_extra_ones()
    {
        // With one colour for two parts, the caller's own list is padded with Black, so its count
        // grows to 2.
        var colours = new List<string> { "red" };
        Assert.Equal("<color=red>5</color><color=Black>x</color>", StringBuilderInstance.StringWithColor(new List<string> { "5", "x" }, colours));
        Assert.Equal(2, colours.Count);
        // With three colours for one part, the extras are removed from the caller's list.
        var extra = new List<string> { "red", "blue", "green" };
        Assert.Equal("<color=red>a</color>", StringBuilderInstance.StringWithColor(new List<string> { "a" }, extra));
        Assert.Single(extra);
        // A null colour list, or no parts at all, gives an empty string.
        Assert.Equal("", StringBuilderInstance.StringWithColor(new List<string> { "a" }, null));
        Assert.Equal("", StringBuilderInstance.StringWithColor(new List<string>(), new List<string>()));
    }

    [Fact]
    public void Event_dictionary_invokes_only_the_handlers_of_its_key_and_ignores_unknown_keys()
    {
        // Key 1 gets two handlers and key 2 one. Invoking 1 runs only key 1's two, in subscribe
        // order. After they are removed, another invoke of 1 runs nothing, and unsubscribing from
        // or invoking the unknown key 3 adds nothing and does not throw.
        var events = new EventDictionary<int, EventArgs>();
        var calls = new List<string>();
        EventHandler<EventArgs> first = (s, a) => calls.Add("first"), second = (s, a) => calls.Add("second");
        events.Subscribe(1, first);
        events.Subscribe(1, second);
        events.Subscribe(2, (s, a) => calls.Add("other"));
        events.Invoke(this, 1, EventArgs.Empty);
        events.Unsubscribe(1, first);
        events.Unsubscribe(1, second);
        events.Unsubscribe(3, first);
        events.Invoke(this, 1, EventArgs.Empty);
        events.Invoke(this, 3, EventArgs.Empty);
        Assert.Equal(new[] { "first", "second" }, calls);
    }

    [Fact]
    public void Multi_key_dictionary_creates_inner_dictionaries_on_read_and_its_two_key_lookup_adds_nothing()
    {
        // ContainsKey with two keys adds nothing. Reading dictionary["b"] through the indexer
        // creates an empty inner dictionary, so the outer count reaches 2.
        var dictionary = new MultiKeyDictionary<string, int, string>();
        Assert.False(dictionary.ContainsKey("a", 1));
        Assert.Empty(dictionary);
        dictionary["a"][1] = "one";
        Assert.True(dictionary.ContainsKey("a", 1));
        Assert.False(dictionary.ContainsKey("a", 2));
        Assert.Empty(dictionary["b"]);
        Assert.Equal(2, dictionary.Count);
    }

    [Fact]
    public void Swipe_detect_fires_the_larger_axis_past_the_threshold_and_nothing_on_a_tie()
    {
        var swipes = new List<string>();
        // As the expected list implies, each check is measured from the previous point. (30, 80)
        // is up, (0, -60) down, (70, 0) right and (-60, 10) left. Then (60, 60) is a tie, and
        // steps of 30, 30 and 50 fire nothing.
        var swipe = new SwipeDetect(Vector2.zero)
        {
            OnSwipeUp = () => swipes.Add("up"), OnSwipeDown = () => swipes.Add("down"),
            OnSwipeLeft = () => swipes.Add("left"), OnSwipeRight = () => swipes.Add("right"),
        };
        swipe.CheckSwipe(new Vector2(30, 80));
        swipe.CheckSwipe(new Vector2(30, 20));
        swipe.CheckSwipe(new Vector2(100, 20));
        swipe.CheckSwipe(new Vector2(40, 30));
        swipe.CheckSwipe(new Vector2(100, 90));
        swipe.CheckSwipe(new Vector2(130, 90));
        swipe.CheckSwipe(new Vector2(160, 90));
        swipe.CheckSwipe(new Vector2(160, 140));
        Assert.Equal(new[] { "up", "down", "right", "left" }, swipes);
    }

    [Fact]
    public void Swipe_controller_hands_a_drag_and_its_rect_to_listeners_and_marks_it_used()
    {
        // A RectTransform made this way has Unity's default 100 by 100 size, which is the width
        // the listener receives.
        var controller = new GameObject("Swipe", typeof(RectTransform)).AddComponent<SwipeController>();
        // A drag made before any listener subscribes is not marked used. Once one subscribes, the
        // drag is passed on with the controller's rect and marked used.
        var unheard = new PointerEventData(null);
        controller.OnDrag(unheard);
        Rect? heard = null;
        controller.OnDragEvent += (data, rect) => heard = rect;
        var drag = new PointerEventData(null);
        controller.OnDrag(drag);
        Assert.False(unheard.used);
        Assert.True(drag.used);
        Assert.Equal(100, heard.Value.width);
    }

    [Fact]
    public void Queue_provider_hands_over_its_own_prefab_list()
    {
        // GetPrefabs hands back the same list instance assigned to addPrefabList.
        var provider = new GameObject("Queue").AddComponent<AdditionnalQueueProvider>();
        provider.addPrefabList = new List<GameObject> { new GameObject("Prefab") };
        Assert.Same(provider.addPrefabList, provider.GetPrefabs());
    }

    [Fact]
    public void Timer_text_shows_hours_minutes_or_seconds()
    {
        var text = new GameObject("Timer", typeof(RectTransform)).AddComponent<UnityEngine.UI.Text>();
        // One StringBuilder is reused across calls. With hours the text is H:MM:SS, under an hour
        // MM:SS with a padded minute, and under a minute the seconds followed by s.
        var sb = new StringBuilder();
        TimerText.SetWithHourMinuteSecond(text, new TimeSpan(2, 5, 9), sb);
        Assert.Equal("2:05:09", text.text);
        TimerText.SetWithHourMinuteSecond(text, new TimeSpan(0, 1, 5), sb);
        Assert.Equal("01:05", text.text);
        TimerText.SetWithHourMinuteSecond(text, TimeSpan.FromSeconds(7), sb);
        Assert.Equal("7s", text.text);
    }

    [Fact]
    public void Experience_needed_follows_its_table_then_grows_by_a_quarter_a_level()
    {
        // Levels up to 10 come from a table: 35 at level 1, 580 at level 10. After that each level
        // needs a quarter more with the fraction dropped, so 580 × 1.25 = 725, then 906.25 gives
        // 906, then 1132.
        Assert.Equal(35, PlayerExperience.NeededValueToLevel(1));
        Assert.Equal(580, PlayerExperience.NeededValueToLevel(10));
        Assert.Equal(725, PlayerExperience.NeededValueToLevel(11));
        Assert.Equal(906, PlayerExperience.NeededValueToLevel(12));
        Assert.Equal(1132, PlayerExperience.NeededValueToLevel(13));
    }

    [Fact]
    public void Every_tween_reaches_its_end_value()
    {
        // The Ticker component is the MonoBehaviour the coroutines are started on.
        var runner = new GameObject("Tweens").AddComponent<Ticker>();
        var t = new GameObject("Target").transform;
        var camera = new GameObject("Camera").AddComponent<Camera>();
        Vector3 end = new Vector3(1, 2, 3), start = new Vector3(-1, 0, 0);
        Quaternion turn = Quaternion.Euler(0, 90, 0), from = Quaternion.Euler(0, 0, 30);
        Vector3 angles = new Vector3(0, 0, 45), fromAngles = new Vector3(0, 0, 10);
        // Each tween runs for 0.3 seconds, in forms with and without a start value. Each is paired
        // with a check that its target holds the exact end value.
        var tweens = new (IEnumerator tween, Func<bool> reached)[]
        {
            (LerpCoroutine.LerpLocalPosition(t, end, 0.3f), () => t.localPosition == end),
            (LerpCoroutine.LerpLocalPosition(t, start, end, 0.3f), () => t.localPosition == end),
            (LerpCoroutine.LerpWorldPosition(t, end, 0.3f), () => t.position == end),
            (LerpCoroutine.LerpWorldPosition(t, start, end, 0.3f), () => t.position == end),
            (LerpCoroutine.LerpLocalRotation(t, turn, 0.3f), () => t.localEulerAngles == new Vector3(0, 90, 0)),
            (LerpCoroutine.LerpLocalRotation(t, from, turn, 0.3f), () => t.localEulerAngles == new Vector3(0, 90, 0)),
            (LerpCoroutine.LerpWorldRotation(t, turn, 0.3f), () => t.eulerAngles == new Vector3(0, 90, 0)),
            (LerpCoroutine.LerpWorldRotation(t, from, turn, 0.3f), () => t.eulerAngles == new Vector3(0, 90, 0)),
            (LerpCoroutine.LerpLocalEulerAngle(t, angles, 0.3f), () => t.localEulerAngles == angles),
            (LerpCoroutine.LerpLocalEulerAngle(t, fromAngles, angles, 0.3f), () => t.localEulerAngles == angles),
            (LerpCoroutine.LerpWorldEulerAngle(t, angles, 0.3f), () => t.eulerAngles == angles),
            (LerpCoroutine.LerpWorldEulerAngle(t, fromAngles, angles, 0.3f), () => t.eulerAngles == angles),
            (LerpCoroutine.LerpCameraOrthoSize(camera, 9, 0.3f), () => camera.orthographicSize == 9),
            (LerpCoroutine.LerpCameraOrthoSize(camera, 2, 9, 0.3f), () => camera.orthographicSize == 9),
            (LerpCoroutine.LerpLocalScale(t, end, 0.3f), () => t.localScale == end),
            (LerpCoroutine.LerpLocalScale(t, start, end, 0.3f), () => t.localScale == end),
        };
        foreach (var (tween, reached) in tweens)
        {
            // Position, scale, rotation and camera size are reset before each tween, so it starts
            // away from its end and no earlier tween's result remains.
            t.localPosition = t.localScale = Vector3.one;
            t.localRotation = Quaternion.identity;
            camera.orthographicSize = 5;
            runner.StartCoroutine(tween);
            // After 4 frames the tween must still be on its way; after 6 more it must have landed
            // on the end value.
            InProcess.Frames(4);
            Assert.False(reached());
            InProcess.Frames(6);
            Assert.True(reached());
        }
        // Unity applies Destroy at the end of a frame, so one more frame is stepped to remove the
        // objects before the next test.
        UnityEngine.Object.Destroy(runner.gameObject);
        UnityEngine.Object.Destroy(t.gameObject);
        UnityEngine.Object.Destroy(camera.gameObject);
        InProcess.Frames(1);
    }
}

/*
 * The game scene built by the start, loaded in this process, for what a caller, a held touch or a
 * paid store or the real clock reach and the start's commands cannot: ShelfController.SpawnMerger
 * (and onto a full shelf), the highlight and cursor while dragging, a store purchase shortening
 * the idle box, a buff running out while its panel is open, and a rewarded ad going to the button
 * that asked for it while another buff's panel is open too.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class GameSceneTests
{
    static GameObject At(string path) => path.Split('/').Skip(1).Aggregate(Host.Roots.Single(r => r.name == path.Split('/')[0]).transform,
        (parent, name) => parent.Cast<Transform>().First(t => t.name == name)).gameObject;

    static GameObject Outline(MergerBehavior merger) => merger.transform.Cast<Transform>().Single().gameObject;

    [Fact]
    public void Spawn_merger_drag_highlight_paid_faster_box_and_a_buff_running_out()
    {
        InProcess.Ready();
        var buffEnd = DateTime.UtcNow.AddSeconds(3);
        PlayerPrefs.SetString("DOUBLE_GOLD_BUFF_END_TIME", buffEnd.ToString());
        PlayerPrefs.SetInt("MERGE_TUTORIAL_DONE", 1);
        PlayerPrefs.SetInt("BUY_MERGER_TUTORIAL_DONE", 1);
        PlayerPrefs.SetString("SLOT_1", "MERGER_3");
        if (Purchaser.Instance == null) new GameObject("Purchaser").AddComponent<Purchaser>();
        Host.RegisterScene(Scenes.GameScene, Scenes.BuildGame);
        Host.RegisterScene("Empty", () => { });
        Host.LoadScene(Scenes.GameScene);
        try
        {
            InProcess.Frames(2);
            At("Canvas/DoubleGold").SetActive(true);
            InProcess.Frames(1);
            Assert.Equal("Double gold is on!", At("Canvas/DoubleGold/Title").GetComponent<Text>().text);
            Thread.Sleep(Math.Max(0, (int)(buffEnd - DateTime.UtcNow).TotalMilliseconds) + 100);
            InProcess.Frames(1);
            Assert.Equal("INACTIVE", At("Canvas/DoubleGold/Timer").GetComponent<Text>().text);
            Assert.Equal(0, At("Canvas/DoubleGold/Bar").GetComponent<Image>().fillAmount);
            Assert.Equal("Watch an ad for double gold", At("Canvas/DoubleGold/Title").GetComponent<Text>().text);
            Assert.Equal("double_gold", At("Canvas/Bottom/DoubleGold").GetComponent<Image>().sprite.name);
            At("Canvas/AutoMerge").SetActive(true);
            At("Canvas/AutoMerge/Watch").GetComponent<Button>().onClick.Invoke();
            InProcess.Frames(10);
            Assert.Equal("Auto merge is on!", At("Canvas/AutoMerge/Title").GetComponent<Text>().text);
            Assert.Equal("Watch an ad for double gold", At("Canvas/DoubleGold/Title").GetComponent<Text>().text);
            At("Canvas/AutoMerge").SetActive(false);
            At("Canvas/DoubleGold").SetActive(false);

            double perSecond = PlayerMoneyPerSecond.Value;
            Assert.True(ShelfController.Instance.SpawnMerger(3));
            Assert.Equal(perSecond + 5, PlayerMoneyPerSecond.Value, 3);
            var mergers = At("World/Mergers").transform.Cast<Transform>().Select(t => t.GetComponent<MergerBehavior>())
                .Where(m => m.gameObject.activeInHierarchy && m.merger.level == 3).ToList();
            Assert.Equal(2, mergers.Count);

            var picked = mergers.First(m => m.transform.position == new Vector3(-2, 0, 0));
            var other = mergers.Single(m => m != picked);
            var cursor = At("Canvas/Cursor").GetComponent<Image>();
            Host.SetTouch(Camera.main.WorldToScreenPoint(picked.transform.position), TouchPhase.Began);
            InProcess.Frames(1);
            Assert.Equal("cursor_down", cursor.sprite.name);
            Assert.False(Cursor.visible);
            Host.SetTouch(Camera.main.WorldToScreenPoint(new Vector3(0, 1, 0)), TouchPhase.Moved);
            InProcess.Frames(1);
            Assert.True(Outline(other).activeSelf);
            Assert.False(Outline(picked).activeSelf);
            Host.SetTouch(Camera.main.WorldToScreenPoint(new Vector3(0, 1, 0)), TouchPhase.Ended);
            InProcess.Frames(1);
            Host.SetTouch(null);
            Assert.False(Outline(other).activeSelf);
            Assert.Equal("cursor_up", cursor.sprite.name);

            At("Canvas/Upgrades").SetActive(true);
            UnityEngine.Purchasing.UnityPurchasing.paid = true;
            At("Canvas/Upgrades/FasterBox/Buy").GetComponent<Button>().onClick.Invoke();
            InProcess.Frames(2);
            Assert.Equal(1, MyPlayerPrefs.FasterBoxUpgradeCount);
            Assert.Equal("A box every 2.5 seconds", At("Canvas/Upgrades/FasterBox/Description").GetComponent<Text>().text);
            Assert.Equal("5", At("Canvas/Bottom/IdleBox/Time").GetComponent<Text>().text);

            while (ShelfController.Instance.SpawnMerger(1)) { }
            Assert.True(At("Canvas/ShelfFull/Panel").activeSelf);
        }
        finally
        {
            UnityEngine.Purchasing.UnityPurchasing.paid = false;
            Host.SetTouch(null);
            Host.LoadScene("Empty");
        }
    }
}

/*
 * The game scene built by the start, loaded in this process, for what a caller or a held touch
 * reaches and the commands cannot: ShelfController.SpawnMerger and the highlight while dragging.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class GameSceneTests
{
    static GameObject Outline(MergerBehavior merger) => merger.transform.Cast<Transform>().Single().gameObject;

    [Fact]
    public void Spawn_merger_puts_a_merger_on_an_open_slot_and_dragging_highlights_its_equals()
    {
        InProcess.Ready();
        PlayerPrefs.SetInt("MERGE_TUTORIAL_DONE", 1);
        PlayerPrefs.SetInt("BUY_MERGER_TUTORIAL_DONE", 1);
        PlayerPrefs.SetString("SLOT_1", "MERGER_3");
        Host.RegisterScene(Scenes.GameScene, Scenes.BuildGame);
        Host.RegisterScene("Empty", () => { });
        Host.LoadScene(Scenes.GameScene);
        try
        {
            InProcess.Frames(2);
            double perSecond = PlayerMoneyPerSecond.Value;
            Assert.True(ShelfController.Instance.SpawnMerger(3));
            Assert.Equal(perSecond + 5, PlayerMoneyPerSecond.Value, 3);
            var pool = Host.Roots.Single(r => r.name == "World").transform.Cast<Transform>().Single(t => t.name == "Mergers");
            var mergers = pool.Cast<Transform>().Select(t => t.GetComponent<MergerBehavior>())
                .Where(m => m.gameObject.activeInHierarchy && m.merger.level == 3).ToList();
            Assert.Equal(2, mergers.Count);

            var picked = mergers.First(m => m.transform.position == new Vector3(-2, 0, 0));
            var other = mergers.Single(m => m != picked);
            Host.SetTouch(Camera.main.WorldToScreenPoint(picked.transform.position), TouchPhase.Began);
            InProcess.Frames(1);
            Host.SetTouch(Camera.main.WorldToScreenPoint(new Vector3(0, 1, 0)), TouchPhase.Moved);
            InProcess.Frames(1);
            Assert.True(Outline(other).activeSelf);
            Assert.False(Outline(picked).activeSelf);
            Host.SetTouch(Camera.main.WorldToScreenPoint(new Vector3(0, 1, 0)), TouchPhase.Ended);
            InProcess.Frames(1);
            Assert.False(Outline(other).activeSelf);
        }
        finally
        {
            Host.SetTouch(null);
            Host.LoadScene("Empty");
        }
    }
}

/*
 * Shows a panel with the icon and name of each newly unlocked merger and remembers that merger's
 * level. CheckBuyMergerTutorialCondition uses the remembered level to start the buy-merger
 * tutorial.
 */
using MyBox;
using UnityEngine;
using UnityEngine.UI;

public class NewMergerPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject panelObj;
    [SerializeField]
    private Image image;
    [SerializeField]
    private Text text;
    [Separator("For tutorial.")]
    [SerializeField]
    private TutorialManager tutorialManager;
    
    private int lastShownMergerLevel;

    private void Start()
    {
        CheckOnNewMergerAppear.Subscribe_OnNewMergerUnlocked(OnNewMergerUnlocked_Handler);
    }

    private void Show(Sprite mergerIcon, string mergerName)
    {
        image.sprite = mergerIcon;
        text.text = mergerName;
        
        panelObj.SetActive(true);
    }

    private void OnNewMergerUnlocked_Handler(object sender, OnNewMergerUnlockedArgs args)
    {
        lastShownMergerLevel = args.newMerger.level;
        Show(args.newMerger.SpriteOnRack, args.newMerger.name);
    }

    public void CheckBuyMergerTutorialCondition()
    {
        if (MyPlayerPrefs.IsBuyMergerTutorialDone)
        {
            return;
        }

        // The level stays 0 until the first unlock event. This branch therefore runs only after a
        // merger of level 5 or higher has been shown and the tutorial is not yet done.
        if (lastShownMergerLevel >= 5)
        {
            tutorialManager.Tutorial5_Handler();
        }
    }
}

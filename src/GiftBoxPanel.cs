/*
 * Runs a two-stage reveal for a gift box: it hides the name, description, upgrade and close
 * controls, shows the closed free-gift or surprise-gift sprite, and plays the open animation with
 * a shake sound. After 0.75 seconds it swaps in the contained item's sprite and name and restores
 * the controls. The Show methods record the box in currentMergerInBox and hand this panel to the
 * upgrade button, whose reward callback later calls the matching Upgrade method. The Upgrade
 * methods reuse the stored box, raise its item by one level and replay the reveal without the
 * description or upgrade button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GiftBoxPanel : MonoBehaviour
{
  [SerializeField] GameObject giftBoxPanelObj;
  [SerializeField] Text title;
  [SerializeField] Text mergerName;
  [SerializeField] Image objectIcon;
  [SerializeField] Sprite freeGiftSprite;
  [SerializeField] Sprite surpriseGiftSprite;
  [SerializeField] ParticleSystem revealParticle;
  [SerializeField] Animator objectIconAnim;
  [SerializeField] GameObject mergerNameObj;
  [SerializeField] GameObject descriptionObj;
  [SerializeField] GameObject upgradeButtonObj;
  [SerializeField] GiftBoxUpgradeButton upgradeButtonAdScript;
  [SerializeField] GameObject closeButtonObj;
  [SerializeField] Button closeButton;

  [Header("Audio")]
  [SerializeField] AudioSource audioSource;
  [SerializeField] AudioClip shakeClip;
  [SerializeField] AudioClip showClip;

  /// <summary>
  /// Set only by the Show coroutines and read by the Upgrade coroutines and every close-button
  /// listener, so all of them act on the most recently shown box.
  /// </summary>
  private MergerBoxBehaviour currentMergerInBox;

  public static GiftBoxPanel Instance { get; private set; }
  /// <summary>
  /// The first instance to wake becomes Instance; later ones leave it unchanged.
  /// </summary>
  private void Awake()
  {
    if(Instance == null)
      Instance = this;
  }

  public void ShowSurpriseBoxPanel(MergerBoxBehaviour _mergerBoxBehaviour)
  {
    StartCoroutine(SupriseBoxPanelCorou(_mergerBoxBehaviour));
  }

  IEnumerator SupriseBoxPanelCorou(MergerBoxBehaviour _mergerBoxBehaviour)
  {
    currentMergerInBox = _mergerBoxBehaviour;
    // Passing false selects the surprise case, so a rewarded upgrade comes back through
    // UpgradeSurpriseBox.
    upgradeButtonAdScript.Initialise(this, false);
    // Cleared first so listeners left from an earlier box cannot also spawn; close stays hidden
    // until one new listener is added at the end.
    closeButton.onClick.RemoveAllListeners();
    mergerNameObj.SetActive(false);
    descriptionObj.SetActive(false);
    upgradeButtonObj.SetActive(false);
    closeButtonObj.SetActive(false);
    title.text = "Surprise Box!";
    objectIcon.sprite = surpriseGiftSprite;
    giftBoxPanelObj.SetActive(true);
    objectIconAnim.Play("Open");
    audioSource.PlayOneShot(shakeClip);
    // Gives the open animation and shake sound 0.75 seconds before the item is revealed.
    yield return new WaitForSeconds(0.75f);
    audioSource.PlayOneShot(showClip);
    revealParticle.Play();
    objectIcon.sprite = currentMergerInBox.GetBoxMerger().merger.SpriteOnRack;
    mergerName.text = currentMergerInBox.GetBoxMerger().merger.name;
    mergerNameObj.SetActive(true);
    descriptionObj.SetActive(true);
    upgradeButtonObj.SetActive(true);
    closeButtonObj.SetActive(true);
    // The lambda reads the field when clicked, not now, so it spawns whichever box is current at
    // click time.
    closeButton.onClick.AddListener(() => { currentMergerInBox.SpawnMerger(); });
  }

  public void UpgradeSurpriseBox()
  {
    StartCoroutine(UpgradeSurpriseBoxCorou());
  }

  /// <summary>
  /// Starts from the panel already open, so giftBoxPanelObj is not reactivated here.
  /// </summary>
  IEnumerator UpgradeSurpriseBoxCorou()
  {
    closeButton.onClick.RemoveAllListeners();
    mergerNameObj.SetActive(false);
    descriptionObj.SetActive(false);
    upgradeButtonObj.SetActive(false);
    closeButtonObj.SetActive(false);
    title.text = "Surprise Box!";
    objectIcon.sprite = surpriseGiftSprite;
    objectIconAnim.Play("Open");
    audioSource.PlayOneShot(shakeClip);
    yield return new WaitForSeconds(0.75f);
    audioSource.PlayOneShot(showClip);
    revealParticle.Play();
    // Replaces the box's item with the database entry one level higher, e.g. a level 3 item
    // becomes the level 4 one; the sprite and name below are read after this change.
    currentMergerInBox.GetBoxMerger().Setup(((MergerDatabase)MergerDatabase.Instance).GetMergerByLevel(currentMergerInBox.GetBoxMerger().merger.level + 1));
    objectIcon.sprite = currentMergerInBox.GetBoxMerger().merger.SpriteOnRack;
    mergerName.text = currentMergerInBox.GetBoxMerger().merger.name;
    mergerNameObj.SetActive(true);
    // Description and upgrade button stay hidden, so the upgrade is not offered again for this
    // box.
    closeButtonObj.SetActive(true);
    closeButton.onClick.AddListener(() => { currentMergerInBox.SpawnMerger(); });
  }

  public void ShowFreeBoxPanel(MergerBoxBehaviour _mergerBoxBehaviour)
  {
    StartCoroutine(ShowFreeBoxPanelCorou(_mergerBoxBehaviour));
  }

  IEnumerator ShowFreeBoxPanelCorou(MergerBoxBehaviour _mergerBoxBehaviour)
  {
    currentMergerInBox = _mergerBoxBehaviour;
    // Passing true routes the reward to UpgradeFreeBox.
    upgradeButtonAdScript.Initialise(this, true);
    closeButton.onClick.RemoveAllListeners();
    mergerNameObj.SetActive(false);
    descriptionObj.SetActive(false);
    upgradeButtonObj.SetActive(false);
    closeButtonObj.SetActive(false);
    title.text = "Free Gift!";
    objectIcon.sprite = freeGiftSprite;
    giftBoxPanelObj.SetActive(true);
    objectIconAnim.Play("Open");
    audioSource.PlayOneShot(shakeClip);
    yield return new WaitForSeconds(0.75f);
    audioSource.PlayOneShot(showClip);
    revealParticle.Play();
    objectIcon.sprite = currentMergerInBox.GetBoxMerger().merger.SpriteOnRack;
    mergerName.text = currentMergerInBox.GetBoxMerger().merger.name;
    mergerNameObj.SetActive(true);
    descriptionObj.SetActive(true);
    upgradeButtonObj.SetActive(true);
    closeButtonObj.SetActive(true);
    closeButton.onClick.AddListener(() => { currentMergerInBox.SpawnMerger(); });
  }

  public void UpgradeFreeBox()
  {
    StartCoroutine(UpgradeFreeBoxCorou());
  }

  /// <summary>
  /// Same steps as UpgradeSurpriseBoxCorou, but with the free-gift title and sprite.
  /// </summary>
  IEnumerator UpgradeFreeBoxCorou()
  {
    closeButton.onClick.RemoveAllListeners();
    mergerNameObj.SetActive(false);
    descriptionObj.SetActive(false);
    upgradeButtonObj.SetActive(false);
    closeButtonObj.SetActive(false);
    title.text = "Free Gift!";
    objectIcon.sprite = freeGiftSprite;
    objectIconAnim.Play("Open");
    audioSource.PlayOneShot(shakeClip);
    yield return new WaitForSeconds(0.75f);
    audioSource.PlayOneShot(showClip);
    revealParticle.Play();
    currentMergerInBox.GetBoxMerger().Setup(((MergerDatabase)MergerDatabase.Instance).GetMergerByLevel(currentMergerInBox.GetBoxMerger().merger.level + 1));
    objectIcon.sprite = currentMergerInBox.GetBoxMerger().merger.SpriteOnRack;
    mergerName.text = currentMergerInBox.GetBoxMerger().merger.name;
    mergerNameObj.SetActive(true);
    closeButtonObj.SetActive(true);
    closeButton.onClick.AddListener(() => { currentMergerInBox.SpawnMerger(); });
  }
}

/*
 * Fills the scroll view with one listing per achievement in the database, in data order, when the
 * panel starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementPanel : MonoBehaviour
{
    [SerializeField] GameObject scrollViewContent = default;
    [SerializeField] GameObject achievementListingPrefab = default;
    [SerializeField] AchievementDatabase achievementDb = default;

    void Start()
    {
        Achievement achievement;
        GameObject achievementListingObj;
        AchievementListing achievementListing;

        for (int i = 0; i < achievementDb.datas.Length; i++)
        {
            // Each listing holds the database's own Achievement object, so it sees the same counts
            // and events.
            achievement = achievementDb.datas[i];
            achievementListingObj = Instantiate(achievementListingPrefab, scrollViewContent.transform);
            achievementListing = achievementListingObj.GetComponent<AchievementListing>();
            achievementListing?.Initialise(achievement);
        }
    }
}

/*
 * Shows the shelf only when the player level reaches levelRequired; otherwise hides it.
 */
using UnityEngine;

public class ShelfBehavior : MonoBehaviour
{
    [SerializeField] private int levelRequired;

    public void UpdateShelf()
    {
        if (PlayerLevel.Value >= levelRequired)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}

/*
 * Floating coin amount label that an Animator shows with its Appear state.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinIndicatorObject : MonoBehaviour
{
    [SerializeField] private Animator anim;
    [SerializeField] private Text coinText;

    private double storedGold;

    /// <summary>
    /// The text is reformatted only when the amount changes; Play with time 0 restarts Appear even
    /// mid-play.
    /// </summary>
    public void Show(Vector3 _pos, double _gold)
    {
        if (storedGold != _gold)
        {
            storedGold = _gold;
            coinText.text = storedGold.ToString_0GC(true);
        }

        transform.position = _pos;
        anim.Play("Appear", 0, 0);
    }

    public void Show(double _gold)
    {
        if (storedGold != _gold)
        {
            storedGold = _gold;
            coinText.text = storedGold.ToString_0GC(true);
        }
        anim.Play("Appear", 0, 0);
    }
}

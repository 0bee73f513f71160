/*
 * Keeps one instance alive across scene loads and destroys any later duplicate. On Start it reads
 * Purchaser.Instance.
 */
using CalmeZaGame;
using UnityEngine;

public class PurchasingEventHandler : MonoBehaviour
{
    public static PurchasingEventHandler Instance { get; private set; }

    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if(Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        var purchaser = Purchaser.Instance;
    }
}

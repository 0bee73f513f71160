/*
 * Buy button that forwards its serialized product key to the scene's Purchaser. It looks the
 * Purchaser up at Start, and again on purchase if it was missing then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IapProduct : MonoBehaviour
{
  [SerializeField] Purchaser.ProductKey key;

  Purchaser purchaser;

  // Start is called before the first frame update
  void Start()
  {
    purchaser = Purchaser.Instance;
  }
  
  public void BuyProduct()
  {
    if(purchaser == null)
    {
      purchaser = Purchaser.Instance;
      if(purchaser == null)
      {
        Debug.LogError(StringBuilderInstance.StringWithColor(new List<string>(){"Purchaser not found in scene."}, new List<string>(){"red"}));
        return;
      }
    }
    purchaser.BuyProductID(key);
  }

  /// <summary>
  /// Lets code set the product key at runtime, replacing the inspector value.
  /// </summary>
  public void Initialise(Purchaser.ProductKey productKey)
  {
    key = productKey;
  }
}

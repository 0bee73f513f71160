/*
 * Fills a Text with the store's localized price for its product key, once at Start. It shows "-"
 * when no Purchaser is in the scene or the Purchaser returns no product for the key.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedPrice : MonoBehaviour
{
  [SerializeField] Purchaser.ProductKey key;
  [SerializeField] string dummyPrice;
  [SerializeField] Text priceUiText;

  Purchaser purchaser;

  // Start is called before the first frame update
  void Start()
  {
    if(purchaser == null)
    {
      purchaser = Purchaser.Instance;
      if(purchaser == null)
      {
        Debug.LogError(StringBuilderInstance.StringWithColor(new System.Collections.Generic.List<string>(){"Purchaser not found in scene."}, new System.Collections.Generic.List<string>(){"red"}));
        priceUiText.text = "-";
        return;
      }
    }

    UnityEngine.Purchasing.Product product = purchaser.GetProduct(key);
    if(product != null) priceUiText.text = product.metadata.localizedPriceString;
    else priceUiText.text = "-";
  }

  /// <summary>
  /// Must run before Start to affect the shown price, since Start reads key and priceUiText only
  /// once.
  /// </summary>
  public void Initialise(Purchaser.ProductKey productKey, string testCostText, Text costText)
  {
    key = productKey;
    dummyPrice = testCostText;
    priceUiText = costText;
  }
}

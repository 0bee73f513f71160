/*
 * Wraps Unity IAP as a single persistent instance that sells 34 non-consumable products:
 * BetterBox2 to BetterBox33 plus two FasterBox items. A ProductKey is mapped to a store id through
 * productIdByKey. On Start, the store is initialized with every key in the NonConsumable list.
 * BuyProductID records the requested key and starts the purchase. When the store confirms it,
 * ProcessPurchase raises the OnProductPurchasedEvents entry for that recorded key, passing the
 * store product id. GetProduct and BuyProductID only act after OnInitialized has stored the
 * controller and extension provider.
 */
#pragma warning disable 618
using System;
using System.Collections.Generic;
using CalmeZaGame;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;


public class Purchaser : MonoBehaviour, IStoreListener
{
    public static Purchaser Instance { get; private set; }

    /// <summary>
    /// Subscribers register per ProductKey and are raised only for the key they registered on.
    /// </summary>
    public EventDictionary<ProductKey, PurchaseEventArgs> OnProductPurchasedEvents = new EventDictionary<ProductKey, PurchaseEventArgs>();

    /// <summary>
    /// Only the NonConsumable entry exists, and InitializePurchasing reads only it. Each key listed
    /// here must also be a key in productIdByKey, or the lookup there throws KeyNotFoundException.
    /// </summary>
    private static Dictionary<ProductType, List<ProductKey>> productKeyByType = new Dictionary<ProductType, List<ProductKey>>
    {
        {
            ProductType.NonConsumable, new List<ProductKey>()
            {
                ProductKey.BetterBox2, ProductKey.BetterBox3, ProductKey.BetterBox4, ProductKey.BetterBox5, ProductKey.BetterBox6, ProductKey.BetterBox7,
                ProductKey.BetterBox8, ProductKey.BetterBox9, ProductKey.BetterBox10, ProductKey.BetterBox11, ProductKey.BetterBox12, ProductKey.BetterBox13,
                ProductKey.BetterBox14, ProductKey.BetterBox15, ProductKey.BetterBox16, ProductKey.BetterBox17, ProductKey.BetterBox18, ProductKey.BetterBox19,
                ProductKey.BetterBox20, ProductKey.BetterBox21, ProductKey.BetterBox22, ProductKey.BetterBox23, ProductKey.BetterBox24, ProductKey.BetterBox25, ProductKey.BetterBox26,
                ProductKey.BetterBox27, ProductKey.BetterBox28, ProductKey.BetterBox29, ProductKey.BetterBox30, ProductKey.BetterBox31, ProductKey.BetterBox32,
                ProductKey.BetterBox33, ProductKey.FasterBox1, ProductKey.FasterBox2
            }
        }
    };

    /// <summary>
    /// Each list holds one store id, and only element 0 is read anywhere in this class.
    /// </summary>
    private Dictionary<ProductKey, List<string>> productIdByKey = new Dictionary<ProductKey, List<string>>()
    {
        {ProductKey.BetterBox2, new List<string>() {
            "handbag_betterbox2"
        }},
        {ProductKey.BetterBox3, new List<string>() {
            "handbag_betterbox3"
        }},
        {ProductKey.BetterBox4, new List<string>() {
            "handbag_betterbox4"
        }},
        {ProductKey.BetterBox5, new List<string>() {
            "handbag_betterbox5"
        }},
        {ProductKey.BetterBox6, new List<string>() {
            "handbag_betterbox6"
        }},
        {ProductKey.BetterBox7, new List<string>() {
            "handbag_betterbox7"
        }},
        {ProductKey.BetterBox8, new List<string>() {
            "handbag_betterbox8"
        }},
        {ProductKey.BetterBox9, new List<string>() {
            "handbag_betterbox9"
        }},
        {ProductKey.BetterBox10, new List<string>() {
            "handbag_betterbox10"
        }},
        {ProductKey.BetterBox11, new List<string>() {
            "handbag_betterbox11"
        }},
        {ProductKey.BetterBox12, new List<string>() {
            "handbag_betterbox12"
        }},
        {ProductKey.BetterBox13, new List<string>() {
            "handbag_betterbox13"
        }},
        {ProductKey.BetterBox14, new List<string>() {
            "handbag_betterbox14"
        }},
        {ProductKey.BetterBox15, new List<string>() {
            "handbag_betterbox15"
        }},
        {ProductKey.BetterBox16, new List<string>() {
            "handbag_betterbox16"
        }},
        {ProductKey.BetterBox17, new List<string>() {
            "handbag_betterbox17"
        }},
        {ProductKey.BetterBox18, new List<string>() {
            "handbag_betterbox18"
        }},
        {ProductKey.BetterBox19, new List<string>() {
            "handbag_betterbox19"
        }},
        {ProductKey.BetterBox20, new List<string>() {
            "handbag_betterbox20"
        }},
        {ProductKey.BetterBox21, new List<string>() {
            "handbag_betterbox21"
        }},
        {ProductKey.BetterBox22, new List<string>() {
            "handbag_betterbox22"
        }},
        {ProductKey.BetterBox23, new List<string>() {
            "handbag_betterbox23"
        }},
        {ProductKey.BetterBox24, new List<string>() {
            "handbag_betterbox24"
        }},
        {ProductKey.BetterBox25, new List<string>() {
            "handbag_betterbox25"
        }},
        {ProductKey.BetterBox26, new List<string>() {
            "handbag_betterbox26"
        }},
        {ProductKey.BetterBox27, new List<string>() {
            "handbag_betterbox27"
        }},
        {ProductKey.BetterBox28, new List<string>() {
            "handbag_betterbox28"
        }},
        {ProductKey.BetterBox29, new List<string>() {
            "handbag_betterbox29"
        }},
        {ProductKey.BetterBox30, new List<string>() {
            "handbag_betterbox30"
        }},
        {ProductKey.BetterBox31, new List<string>() {
            "handbag_betterbox31"
        }},
        {ProductKey.BetterBox32, new List<string>() {
            "handbag_betterbox32"
        }},
        {ProductKey.BetterBox33, new List<string>() {
            "handbag_betterbox33"
        }},
        {ProductKey.FasterBox1, new List<string>() {
            "handbag_fasterbox1"
        }},
        {ProductKey.FasterBox2, new List<string>() {
            "handbag_fasterbox2"
        }},
    };

    /// <summary>
    /// Both stay null until OnInitialized runs. IsInitialized requires both to be set.
    /// </summary>
    private IStoreController m_StoreController;
    private IExtensionProvider m_StoreExtensionProvider;
    
    /// <summary>
    /// The key of the most recent BuyProductID call. ProcessSuccessfulPurchase raises the event
    /// under this key, not under the id the store reports.
    /// </summary>
    private ProductKey initiatedPurchaseProduct;

    #region MonoBehaviour Function
    private void Awake()
    {
        // The first instance is kept across scene loads. Any later copy destroys its own
        // GameObject.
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
    // Start is called before the first frame update
    private void Start()
    {
        if(m_StoreController == null)
        {
            InitializePurchasing();
        }

        // A debug logger is attached to every product key, so each completed purchase is logged
        // alongside the game's own handlers.
        foreach (var item in productIdByKey)
        {
            OnProductPurchasedEvents.Subscribe(item.Key, DebugSuccessfulPurchase);
        }
    }
    #endregion
    
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // StandardPurchasingModule selects the store for the current build platform.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        
        foreach (var item in productKeyByType[ProductType.NonConsumable])
        {
            builder.AddProduct(productIdByKey[item][0], ProductType.NonConsumable);
        }

        // Initialization is asynchronous. The result arrives later through OnInitialized or
        // OnInitializeFailed, and until then every purchase call fails its IsInitialized check.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Called when Unity IAP is ready to make purchases.
    /// </summary>
    public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed (InitializationFailureReason error)
    {
        // Only logs the reason. The controller stays null, so purchases keep failing until
        // InitializePurchasing succeeds on a later call.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// The type is written out in full because the unqualified name PurchaseEventArgs resolves to
    /// this project's class of the same name. Returning Complete tells Unity IAP the transaction is
    /// finished and need not be delivered again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase (UnityEngine.Purchasing.PurchaseEventArgs args)
    {
        ProcessSuccessfulPurchase(args.purchasedProduct.definition.id);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring is only attempted on iOS and macOS. There, restored transactions come back
        // through ProcessPurchase, like new purchases.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public Product GetProduct(ProductKey _productKey)
    {
        // Returns null for a key with no store id, before initialization, or when the store lists
        // the product as unavailable.
        if(!productIdByKey.ContainsKey(_productKey)) { return null; }

        if (IsInitialized())
        {
            var product = m_StoreController.products.WithID(productIdByKey[_productKey][0]);
            return product != null && product.availableToPurchase ? product : null;
        }

        return null;
    }

    public void BuyProductID(ProductKey _productKey)
    {
        if (!productIdByKey.ContainsKey(_productKey))
        {
            Debug.LogError(StringBuilderInstance.StringWithColor(new List<string>() { "Product Key ", _productKey.ToString(), " not found."}, new List<string>() { "red", "blue", "red" }));
            return;
        }

        string productId = productIdByKey[_productKey][0];
        // The key is recorded before the initialization and availability checks, so a failed
        // attempt still replaces the previously recorded key.
        initiatedPurchaseProduct = _productKey;

        if (IsInitialized())
        {
            var product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
                Debug.Log("FIREBASE COMMENTED.");
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
          Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    private bool IsInitialized()
    {
      return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    private void ProcessSuccessfulPurchase(string _productId)
    {
        // The analytics log is skipped when S_Firebase.Instance is not present. The game event is
        // raised either way.
        if(S_Firebase.Instance) { S_Firebase.Instance.LogIAPPurchased(_productId); }
        OnProductPurchasedEvents.Invoke(this, initiatedPurchaseProduct, new PurchaseEventArgs(_productId));
    }

    #region Debug
    private void DebugSuccessfulPurchase(object _sender, PurchaseEventArgs _args)
    {
        Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", _args.productId));
    }
    #endregion

    #region Enums
    /// <summary>
    /// None is listed first, so it is the enum's default value 0 and has no store id. Numbering of
    /// the Better Box items starts at 2.
    /// </summary>
    public enum ProductKey
    {
        None,
        BetterBox2,
        BetterBox3,
        BetterBox4,
        BetterBox5,
        BetterBox6,
        BetterBox7,
        BetterBox8,
        BetterBox9,
        BetterBox10,
        BetterBox11,
        BetterBox12,
        BetterBox13,
        BetterBox14,
        BetterBox15,
        BetterBox16,
        BetterBox17,
        BetterBox18,
        BetterBox19,
        BetterBox20,
        BetterBox21,
        BetterBox22,
        BetterBox23,
        BetterBox24,
        BetterBox25,
        BetterBox26,
        BetterBox27,
        BetterBox28,
        BetterBox29,
        BetterBox30,
        BetterBox31,
        BetterBox32,
        BetterBox33,
        FasterBox1,
        FasterBox2
    }
    #endregion
}

/// <summary>
/// Carries the store product id string to OnProductPurchasedEvents subscribers. Declared outside
/// any namespace, it takes precedence over the UnityEngine.Purchasing type with the same name.
/// </summary>
public class PurchaseEventArgs : EventArgs
{
    public string productId;

    public PurchaseEventArgs(string _productId)
    {
        productId = _productId;
    }
}

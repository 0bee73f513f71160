/*
 * Drives the sign-in UI. Once S_Facebook reports the SDK ready, the login button is hidden if the
 * saved flag says the player already signed in. Login asks S_Facebook to sign in and, on success,
 * swaps the login panels for the achievement panel and stores that flag.
 */
using Facebook.Unity;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class FacebookController : MonoBehaviour
{
    [SerializeField] GameObject facebookLoginPanelButton;
    [SerializeField] GameObject facebookLoginPanel;
    [SerializeField] GameObject achievementPanel;



    public static FacebookController Instance { get; private set; }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

      
    }

    // Start is called before the first frame update
    void Start()
    {
        MyDebug.Log("SUBSCRIBE TO FB INITIALIZED EVENT");
        S_Facebook.Instance.OnFacebookInitialized += Init;
        // S_Facebook starts the SDK in the loading scene, so it is often ready before this Start.
        if (FB.IsInitialized) Init();
    }

    void Init()
    {
        
        // The button stays visible until the saved flag is set, which only happens after a
        // successful Login.
        facebookLoginPanelButton.SetActive(!(MyPlayerPrefs.IsFacebookLoggedIn));
    }

    public void Login()
    {
        S_Facebook.Instance.LoginFacebook((result) =>
        {
            Debug.Log("RESULT : " + result.ToString());
            // On a failed sign-in nothing in the UI changes, so the button and panel stay
            // available for another try.
            if (result)
            {
                facebookLoginPanelButton.SetActive(false);
                facebookLoginPanel.SetActive(false);
                achievementPanel.SetActive(true);
                MyPlayerPrefs.SetFacebookLoggedIn(1);
            }
        });
    }
}

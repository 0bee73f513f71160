/*
 * Keeps one persistent object that initializes the Facebook SDK and wraps its sign-in, sign-out,
 * link sharing and app request calls. It raises OnFacebookInitialized after a successful first
 * initialization, and OnFacebookLoggedIn or OnFacebookLoggedOut around sign-in changes, so other
 * components can react without polling the SDK.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
public class S_Facebook : MonoBehaviour
{
    public delegate void FacebookInitialized();
    public event FacebookInitialized OnFacebookInitialized;

    public delegate void FacebookLoggedIn();
    public event FacebookLoggedIn OnFacebookLoggedIn;

    public delegate void FacebookLoggedOut();
    public event FacebookLoggedOut OnFacebookLoggedOut;


    public static S_Facebook Instance { get; private set; }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // The first instance survives scene loads; any later copy destroys its own game
            // object.
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
        // When the SDK was already initialized, only ActivateApp runs and OnFacebookInitialized is
        // not raised again.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            Debug.Log("Initializing Facebook");
            FB.Init(() =>
            {
                if (FB.IsInitialized)
                {
                    Debug.Log("Initialize Facebook SUCCESS");
                    FB.ActivateApp();
                    OnFacebookInitialized?.Invoke();

                }
                else
                {
                    Debug.LogError("Facebook failed to initialize!");
                }
            },
            (isGameShown) =>
            {
                // The SDK reports whether the game is shown; time is frozen at scale 0 while it is
                // hidden and restored to 1 when shown.
                if (!isGameShown)
                {
                    Time.timeScale = 0;
                }
                else
                {
                    Time.timeScale = 1;
                }
            }); 
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    public void LoginFacebook(System.Action<bool> loginResult)
    {
        // Asks only for the public profile and email read permissions.
        List<string> facebookReadPermissions = new List<string>();
        {
            facebookReadPermissions.Add("public_profile");
            facebookReadPermissions.Add("email");
        }
        FB.LogInWithReadPermissions(facebookReadPermissions, result =>
        {

            if (FB.IsLoggedIn)
            {

                var aToken = AccessToken.CurrentAccessToken;
                Debug.Log("Current User Token : " + aToken.UserId +
                         "\nPermissons :\n");
                foreach (string perm in aToken.Permissions)
                {
                    Debug.Log(perm);
                }
                // The caller's callback gets true before OnFacebookLoggedIn is raised, so it runs
                // before the event subscribers.
                loginResult(true);
                OnFacebookLoggedIn?.Invoke();


            }
            else
            {
                // Any outcome that leaves FB.IsLoggedIn false logs the SDK's error and raw result
                // and reports false.
                Debug.LogError("FAILED! ERROR : " + result.Error + " |\n " + result.RawResult);
                loginResult(false);
            }
        });

    }

    public void LogoutFacebook()
    {
        FB.LogOut();
        OnFacebookLoggedOut?.Invoke();
    }

    public void ShareThroughTimeline(System.Action<bool> shareResult = null)
    {
        // Shares a fixed store link with a fixed title; the optional callback receives true once
        // the SDK returns its result.
        FB.ShareLink(
           new System.Uri("https://play.google.com/store/apps/details?id=com.calsaza.city_cat_rescue_match_3"),
           "",
           "Come & Play the Game!",
           null,
           result =>
           {
               shareResult?.Invoke(true);
           }
           );
    }

    public void ShareThroughNotification()
    {

        // Sends an app request with a fixed message and title; the null arguments leave the
        // recipient, filter, exclusion and cap options unset, and the data payload is empty.
        FB.AppRequest(
            // message
            "Hey! Come and join me in City Cat Rescue: Match 3!",
            null,
            null,
            null,
            null,
            // data
            "",
            "City Cat Rescue: Match 3");
    }
}

/*
 * Stand-in for the Facebook SDK (Facebook.Unity). No Facebook here: Init completes on a later
 * frame, a login succeeds with the permissions asked and sets the access token, and logout, link
 * sharing and app requests complete; each prints one line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IShareResult : IResult { }
    public interface IAppRequestResult : IResult { }

    class Result : ILoginResult, IShareResult, IAppRequestResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>
        /// onHideUnity is never called here; the Facebook SDK calls it with false when its own
        /// interface covers the game, and with true when it goes away.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            Engine.Later(() =>
            {
                IsInitialized = true;
                Debug.Log("[facebook] initialised");
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp() => Debug.Log("[facebook] app activated");

        /// <summary>
        /// Every login here succeeds, with all the asked permissions granted and a new random user
        /// id; the Facebook SDK can also report a cancel or an error.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var asked = permissions.ToList();
            Engine.Later(() =>
            {
                AccessToken.CurrentAccessToken = new AccessToken { UserId = Guid.NewGuid().ToString("N"), Permissions = asked };
                Debug.Log("[facebook] logged in with " + string.Join(", ", asked));
                callback?.Invoke(new Result { RawResult = "{\"granted_permissions\":\"" + string.Join(",", asked) + "\"}" });
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("[facebook] logged out");
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            Engine.Later(() =>
            {
                Debug.Log($"[facebook] shared {contentURL} \"{contentDescription}\"");
                callback?.Invoke(new Result { RawResult = contentURL.ToString() });
            });
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback = null)
        {
            Engine.Later(() =>
            {
                Debug.Log($"[facebook] app request \"{title}\": {message}");
                callback?.Invoke(new Result { RawResult = message });
            });
        }
    }
}

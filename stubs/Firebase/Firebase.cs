/*
 * Stand-in for the Firebase SDK (Firebase, Firebase.Analytics, Firebase.Messaging). No backend
 * here: the dependency check completes as Available on a later frame, logged events and topic
 * subscriptions print one line, and the tests can raise a token or a message arriving.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailablePermission, UnavailableUpdating, UnavailableOther }

    public class FirebaseException : Exception
    {
        public int ErrorCode { get; }
        public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
    }

    public class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            var check = new TaskCompletionSource<DependencyStatus>();
            Engine.Later(() => check.SetResult(DependencyStatus.Available));
            return check.Task;
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventAppOpen = "app_open";
        /// <summary>
        /// The flag is ignored: LogEvent still prints while collection is off, whereas Firebase
        /// then stops collecting events.
        /// </summary>
        public static void SetAnalyticsCollectionEnabled(bool enabled) { }
        public static void LogEvent(string name) => Debug.Log($"[firebase] event {name}");
    }
}

namespace Firebase.Messaging
{
    public enum Error { None, Unknown, InvalidTopicName, TooManyTopics }

    public class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public class FirebaseMessage
    {
        public FirebaseNotification Notification { get; set; }
        public string From { get; set; } = "";
        public Uri Link { get; set; }
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; }
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Completes at once and cannot fail here; Firebase contacts its server and can fail, for
        /// instance on an invalid topic name.
        /// </summary>
        public static Task SubscribeAsync(string topic)
        {
            Debug.Log($"[firebase] subscribed to {topic}");
            return Task.CompletedTask;
        }

        internal static void Receive(string token) => TokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
        internal static void Receive(FirebaseMessage message) => MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message));
    }
}

/*
 * Keeps one persistent analytics and push-messaging object. Start checks Firebase dependencies
 * asynchronously; when they are available, it enables analytics, logs app open, registers message
 * handlers and subscribes to the configured topics. The public Log methods build an event name
 * from a prefix and an id. Until setup succeeds they queue that name in delayEventList, and a
 * coroutine replays the queue every 10 seconds once firebaseInitialized is true. Merger unlocks
 * reach this class through the CheckOnNewMergerAppear subscription made in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Analytics;
using Firebase.Messaging;
using System.Threading.Tasks;
using System;

public class S_Firebase : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake, so other code can reach the logger through it.
	/// </summary>
	public static S_Firebase Instance { get; private set; }

	/// <summary>
	/// True only after the dependency check reports Available; every logging path tests it to
	/// choose between logging now and queuing.
	/// </summary>
	protected bool firebaseInitialized = false;
	private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

	[SerializeField] private string[] topics = new string[] { };

	/// <summary>
	/// Event names recorded before setup finished; DelayLogEvent sends them without parameters and
	/// then clears the list.
	/// </summary>
	private List<string> delayEventList = new List<string>();


	private void Awake()
	{
		// The first instance is kept across scene loads, and any later copy destroys its own
		// GameObject, so only one object holds the handlers and the queue.
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (Instance != this)
		{
			Destroy(gameObject);
		}
	}

	private void Start()
	{
		MyDebug.Log("1. Start Fire Base Initializing");

		// The check runs asynchronously, so the coroutine and the subscription below start before
		// it finishes. Analytics is set up before messaging, and on failure firebaseInitialized
		// stays false so events keep queuing.
		Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
		{
			dependencyStatus = task.Result;
			if (dependencyStatus == Firebase.DependencyStatus.Available)
			{
				firebaseInitialized = true;
				InitializeFirebaseAnalytic();
				InitializeFirebaseMessaging();
			}
			else
			{
				MyDebug.LogError(System.String.Format(
				  "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
				// Firebase Unity SDK is not safe to use here.
			}
		});


		// Check every 10s for delayed event
		StartCoroutine(DelayLogEvent());


		// Subscribe merger available event
		CheckOnNewMergerAppear.Subscribe_OnNewMergerUnlocked(OnNewMergerUnlockedHandler);
	}

	private void OnNewMergerUnlockedHandler(object sender, OnNewMergerUnlockedArgs args)
	{
		LogMergerUnlocked(args.newMerger.id); // Log merger unlocked
	}

	/// <summary>
	/// Example: an unlock at 3 s is queued, setup finishes at 5 s, and the 10 s tick sends it and
	/// empties the list; if setup never succeeds, nothing is sent.
	/// </summary>
	private IEnumerator DelayLogEvent()
	{
		while (true)
		{
			yield return new WaitForSeconds(10);

			if (firebaseInitialized) // Successfully Initialize -> pass all Event log in Event list here
			{
				for (int i = 0; i < delayEventList.Count; i++)
				{
					FirebaseAnalytics.LogEvent(delayEventList[i]);
				}
				delayEventList.Clear();
			}
		}
	}

	private void OnDestroy()
	{
		// When the script is destroyed, unregister the TokenReceived delegate.
		FirebaseMessaging.TokenReceived -= OnTokenReceived;

		// When the script is destroyed, unregister the MessageReceived handler.
		FirebaseMessaging.MessageReceived -= OnMessageReceived;
	}

	private void InitializeFirebaseAnalytic()
	{
		// Set whether analytics collection is enabled.
		FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

		// Log an event with no parameters.
		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen);
		MyDebug.Log("2. Analytic Done");
	}

	// Initialize Firebase Cloud Messaging (after Analytic)
	private void InitializeFirebaseMessaging()
	{
		// Register the TokenReceived delegate to be notified when FCM receives a 
		// registration token.
		FirebaseMessaging.TokenReceived += OnTokenReceived;

		// Register the MessageReceived delegate to be notified of received messages.
		FirebaseMessaging.MessageReceived += OnMessageReceived;

		// Subscribe to a topic
		for (int i = 0; i < topics.Length; i++)
		{
			// Each iteration declares its own topic, so every continuation logs the topic it
			// subscribed to.
			string topic = topics[i];
			MyDebug.Log("Subscribing " + topic);
			FirebaseMessaging.SubscribeAsync(topic).ContinueWith(task => {
				LogTaskCompletion(task, "Subscribe " + topic);
			});
		}

		MyDebug.Log("3. Messaging Done");
	}

	/// <summary>
	/// Returns true only for a task that finished without cancellation or fault; IsCompleted is
	/// also true for canceled and faulted tasks, so it is tested last.
	/// </summary>
	protected bool LogTaskCompletion(Task task, string operation)
	{
		bool complete = false;

		if (task.IsCanceled)
		{
			MyDebug.Log(operation + " canceled.");
		}
		else if (task.IsFaulted)
		{
			MyDebug.Log(operation + " encounted an error.");

			foreach (Exception exception in task.Exception.Flatten().InnerExceptions)
			{
				string errorCode = "";
				Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
				if (firebaseEx != null)
				{
					// Casting ErrorCode to the messaging Error enum puts a readable name in front
					// of the exception text.
					errorCode = String.Format("Error.{0}: ", ((Firebase.Messaging.Error)firebaseEx.ErrorCode).ToString());
				}

				MyDebug.Log(errorCode + exception.ToString());
			}
		}
		else if (task.IsCompleted)
		{
			MyDebug.Log(operation + " completed");
			complete = true;
		}

		return complete;
	}

	public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
	{
		MyDebug.Log("Received Registration Token: " + token.Token);
	}

	public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
	{
		MyDebug.Log("Received a new message");
		var notification = e.Message.Notification;
		if (notification != null)
		{
			MyDebug.Log("notification title: " + notification.Title);
			MyDebug.Log("notification body: " + notification.Body);
		}
		if (e.Message.From.Length > 0)
			MyDebug.Log("from: " + e.Message.From);
		if (e.Message.Link != null)
		{
			MyDebug.Log("link: " + e.Message.Link.ToString());
		}
		if (e.Message.Data.Count > 0)
		{
			MyDebug.Log("data:");
			foreach (System.Collections.Generic.KeyValuePair<string, string> iter in e.Message.Data)
			{
				MyDebug.Log("-" + iter.Key + ": " + iter.Value);
			}
		}
	}

	/// <summary>
	/// For id "5" the event name is "unlock_bag_5"; the other Log methods follow the same
	/// queue-or-log pattern with their own prefixes.
	/// </summary>
	public void LogMergerUnlocked(string _mergerId)
	{
		if (!firebaseInitialized)
		{
			MyDebug.Log("Fire Base Initialize FAIL!, fail to log Merger Unlocked Event");
			delayEventList.Add("unlock_bag_" + _mergerId);

			return;
		}

		FirebaseAnalytics.LogEvent("unlock_bag_" + _mergerId);
	}

	public void LogIAPPurchased(string _productId)
	{
		if (!firebaseInitialized)
		{
			MyDebug.Log("Fire Base Initialize FAIL!, fail to log IAP Purchased Event");
			delayEventList.Add("iap_purchased_" + _productId);

			return;
		}

		FirebaseAnalytics.LogEvent("iap_purchased_" + _productId);
		MyDebug.Log("SUCCESSFULLY log IAP Purchased Event");
	}

	public void LogRewardedAdsImpression(string _id)
	{
		if (!firebaseInitialized)
		{
			MyDebug.Log("Fire Base Initialize FAIL!, fail to log Rewarded Ads Impression Event");
			delayEventList.Add("rewarded_ads_impression_" + _id);

			return;
		}

		FirebaseAnalytics.LogEvent("rewarded_ads_impression_" + _id);
		MyDebug.Log("SUCCESSFULLY log Rewarded Ads Impression Event");
	}

	public void LogAchievementUnlocked(string _achievementId)
	{
		if (!firebaseInitialized)
		{
			MyDebug.Log("Fire Base Initialize FAIL!, fail to log Achievement Unlocked Event");
			delayEventList.Add("unlock_achievement_" + _achievementId);

			return;
		}

		FirebaseAnalytics.LogEvent("unlock_achievement_" + _achievementId);
		MyDebug.Log("SUCCESSFULLY log Achievement Unlocked Event");
	}
}

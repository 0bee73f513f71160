/*
 * Fires the static OnEveryFiveSecond event roughly every five seconds of scaled game time, counted
 * in Update. Other classes subscribe through the static methods.
 */
using UnityEngine;

public class TimeElapsedEventArgs : System.EventArgs
{
    public float elapsedTime;
}

public class Ticker : MonoBehaviour
{
    float fiveSecondTimer;

    void Awake()
    {
    }

    void Update()
    {
        IncreaseTimer(ref fiveSecondTimer, OnEveryFiveSecond, 5);
    }

    private void IncreaseTimer(ref float timer, System.EventHandler<TimeElapsedEventArgs> eventHandler, float elapsedTime)
    {
        // Time.deltaTime is scaled, so the timer stops while Time.timeScale is 0.
        timer += Time.deltaTime;
        if (timer > elapsedTime)
        {
            eventHandler?.Invoke(this, new TimeElapsedEventArgs { elapsedTime = elapsedTime });
            // Any overshoot is dropped: 4.99 + 0.02 = 5.01 fires and resets to 0, losing 0.01 s.
            timer = 0;
        }
    }

    private void OnEveryOneSecond_Handler(object sender, TimeElapsedEventArgs args)
    {
        MyDebug.Log("One second passed.");
    }

    private void OnEveryFiveSecond_Handler(object sender, TimeElapsedEventArgs args)
    {
        MyDebug.Log("Five second passed.");
    }

    private void OnEveryTenSeconds_Handler(object sender, TimeElapsedEventArgs args)
    {
        MyDebug.Log("Ten second passed.");
    }

    static event System.EventHandler<TimeElapsedEventArgs> OnEveryFiveSecond;

    public static void Subscribe_OnEveryFiveSecond(System.EventHandler<TimeElapsedEventArgs> Handler)
    {
        OnEveryFiveSecond += Handler;
    }

    public static void Unsubscribe_OnEveryFiveSecond(System.EventHandler<TimeElapsedEventArgs> Handler)
    {
        OnEveryFiveSecond -= Handler;
    }
}

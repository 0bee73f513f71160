using UnityEngine;

public static class MyDebug
{
    public static void Log(string message)
    {
#if DEVELOPMENT_BUILD
        Debug.Log(message);
#endif
    }

    public static void LogError(string message)
    {
#if DEVELOPMENT_BUILD
        Debug.LogError(message);
#endif
    }

    public static void LogWarning(string message)
    {
#if DEVELOPMENT_BUILD
        Debug.LogWarning(message);
#endif
    }
}

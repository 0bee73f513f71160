/*
 * Declares a static Instance and a Send method taking a fire date, title and message; every body
 * here is empty.
 */
using System;
using UnityEngine;

public class IOSNotificationManager : MonoBehaviour
{

    public static IOSNotificationManager Instance { get; private set; }

    void Awake()
    {
    }

    void Start()
    {
    }

    private void RegisterForNotifications()
    {
        
    }

    public void Send(DateTime _fireDate, string _title, string _message)
    {
    }
}

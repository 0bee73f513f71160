/*
 * Keeps one combined EventHandler per key, so handlers can subscribe to and be invoked for a
 * single key; Unsubscribe and Invoke ignore unknown keys.
 */
using System;
using System.Collections.Generic;

public class EventDictionary<TKey, TValue> where TValue : EventArgs
{
    protected Dictionary<TKey, EventHandler<TValue>> dictionary = new Dictionary<TKey, EventHandler<TValue>>();

    public void Subscribe(TKey _key, EventHandler<TValue> _handler)
    {
        if (dictionary.ContainsKey(_key))
            dictionary[_key] += _handler;
        else
            dictionary.Add(_key, _handler);
    }

    public void Unsubscribe(TKey _key, EventHandler<TValue> _handler)
    {
        if (dictionary.ContainsKey(_key))
            dictionary[_key] -= _handler;
    }

    public void Invoke(object _sender, TKey _key, TValue _args)
    {
        // Removing the last handler leaves the key with a null delegate, hence the null check.
        if (dictionary.ContainsKey(_key))
            dictionary[_key]?.Invoke(_sender, _args);
    }
}

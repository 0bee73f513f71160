/*
 * Component pool that hands out T components from instances of one prefab, creating a new child
 * instance when none is free and taking released ones back for reuse; it never activates,
 * deactivates or resets them, so callers must do that.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pooling<T> : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;

    [SerializeField]
    private int maxSize;

    private List<T> used;
    private List<T> unused;

    protected virtual void Awake()
    {
        if (prefab.GetComponent<T>() == null)
        {
            MyDebug.LogError("Pool prefab do not have required type. Will not function as desired.");
        }

        // maxSize only sets the lists' starting capacity; Use keeps instantiating past it.
        used = new List<T>(maxSize);
        unused = new List<T>(maxSize);
    }

    private GameObject CreatePrefab()
    {
        return Instantiate(prefab, transform);
    }

    public T Use()
    {
        if (unused.Count > 0)
        {
            T item = unused[0];
            used.Add(item);
            unused.Remove(item);
            return item;
        }
        else
        {
            T item = CreatePrefab().GetComponent<T>();
            used.Add(item);
            return item;
        }
    }

    public void Release(T item)
    {
        used.Remove(item);
        unused.Add(item);
    }
}

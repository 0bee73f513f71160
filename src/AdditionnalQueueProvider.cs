/*
 * Hands the base queue provider the inspector-assigned prefab list itself, not a copy.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdditionnalQueueProvider : J4F.QueueProvider
{
    public List<GameObject> addPrefabList;

    public override List<GameObject> GetPrefabs()
    {
        return addPrefabList;
    }
}

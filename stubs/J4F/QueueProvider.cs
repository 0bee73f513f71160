/*
 * Stand-in for J4F's QueueProvider: the base component whose GetPrefabs a subclass overrides to
 * hand its prefab list to the queue.
 */
using System.Collections.Generic;
using UnityEngine;

namespace J4F
{
    public abstract class QueueProvider : MonoBehaviour
    {
        public abstract List<GameObject> GetPrefabs();
    }
}

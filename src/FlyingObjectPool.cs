/*
 * Launches up to a requested number of idle pooled FlyingObjects toward one destination. It raises
 * OnReach as each one arrives. After the last launched object arrives, it raises OnAllReach and
 * adds the experience to PlayerExperience.Value. Each call keeps its own count of pending arrivals
 * in a local variable that its arrival lambdas capture and that CheckIfAllReach decrements.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class FlyingObjectPool : MonoBehaviour {
    public static FlyingObjectPool Instance { get; private set; }

    [SerializeField]
    private List<FlyingObject> flyingObjects = new List<FlyingObject> ();

    /// <summary>
    /// Only the first instance becomes Instance. Later ones leave it unchanged but are not
    /// destroyed.
    /// </summary>
    private void Awake () {
        if (!Instance) {
            Instance = this;
        }
    }

    public delegate void OnObjectReach ();
    public event OnObjectReach OnReach;
    public delegate void OnAllObjectReach ();
    public event OnAllObjectReach OnAllReach;

    public void Fly (Vector3 _origin, Vector3 _destination, int _amount, Vector2 _size, Sprite sprite, int _experience, bool _spin = false) {
        int total = _amount;
        for (int i = 0; i < flyingObjects.Count; i++) {
            if (!flyingObjects[i].gameObject.activeInHierarchy) {
                // Each object gets its own random duration between 0.4 and 1.1 seconds, so
                // arrivals are staggered.
                flyingObjects[i].Fly (_origin, _destination, UnityEngine.Random.Range (0.4f, 1.1f), _size, sprite, _spin, () => {
                    OnReach?.Invoke ();
                    CheckIfAllReach (ref total, _experience);
                });
                // The check follows the decrement, so an _amount of zero or less still launches
                // one object when one is idle.
                _amount--;
                if (_amount <= 0) {
                    break;
                }
            }
        }
        // Only the objects that flew will reach; with none idle the experience is added at once.
        total -= _amount - 1;
        // After the loop _amount holds the number not launched, so total becomes launched + 1, and
        // this call brings it to launched. For example, asking for 5 with 3 idle gives 5 - (2 - 1)
        // = 4, then 3 here, and the third arrival reaches 0.
        CheckIfAllReach (ref total, _experience);
    }

    public void FlyBezier (Vector3 _origin, Vector3 _destination, int _amount, Vector2 _size, Sprite _sprite, int _experience, bool _spin = false) {
        int total = _amount;
        for (int i = 0; i < flyingObjects.Count; i++) {
            if (!flyingObjects[i].gameObject.activeInHierarchy) {
                // The curved flights use a random duration between 0.6 and 1.1 seconds.
                flyingObjects[i].FlyBezier (_origin, _destination, UnityEngine.Random.Range (0.6f, 1.1f), _size, _sprite, _spin, () => {
                    OnReach?.Invoke ();
                    CheckIfAllReach (ref total, _experience);
                });
                _amount--;
                if (_amount <= 0) {
                    break;
                }
            }
        }
        // Only the objects that flew will reach; with none idle the experience is added at once.
        total -= _amount - 1;
        CheckIfAllReach (ref total, _experience);
    }

    /// <summary>
    /// Fires only once the count reaches zero or below, that is, on the final pending arrival or
    /// right away when nothing was launched.
    /// </summary>
    private void CheckIfAllReach (ref int _total, int _experience) {
        _total--;
        if (_total <= 0) {
            OnAllReach?.Invoke ();
            PlayerExperience.Value += _experience;
        }
    }
}

/*
 * Shows a UI sprite, moves it from an origin to a destination over a set duration, then hides it
 * and runs an optional callback. Fly moves it along a straight path with ease-in and ease-out.
 * FlyBezier moves it along a quadratic curve whose control point is shifted at random to one of
 * two sides. Both methods set the sprite, size, spin flag and start position, activate the object,
 * and start a coroutine that waits for the movement before deactivating. Movement uses unscaled
 * time, so it still runs when Time.timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class FlyingObject : MonoBehaviour {
    [SerializeField]
    private Image icon;
    [SerializeField]
    private RectTransform rectTransform;
    [SerializeField]
    private float rotateSpeed;

    private bool spin;

    private void Update () {
        if (spin) {
            // Adds rotateSpeed degrees per second around z. This uses scaled Time.deltaTime, so
            // the spin stops while timeScale is zero even though the flight goes on.
            transform.localEulerAngles = new Vector3 (transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z + rotateSpeed * Time.deltaTime);
        }
    }

    public void Fly (Vector3 _origin, Vector3 _destination, float _duration, Vector2 _size, Sprite _sprite, bool _spin = false, Action _reach = null) {
        spin = _spin;
        icon.sprite = _sprite;
        gameObject.GetComponent<RectTransform> ().position = _origin;
        rectTransform.sizeDelta = _size;
        gameObject.SetActive (true);
        // Starts from the position just assigned, so the flight begins exactly at _origin.
        StartCoroutine (FlyCorou (gameObject.GetComponent<RectTransform> ().position, _destination, _duration, _reach));
    }

    private IEnumerator FlyCorou (Vector3 _initialPos, Vector3 _destination, float _duration, Action _reach = null) {
        yield return StartCoroutine (FlyToTarget (rectTransform, _initialPos, _destination, _duration));
        // Deactivates before the callback. FlyingObjectPool treats inactive objects as idle, so
        // this object can be reused by the time _reach runs.
        gameObject.SetActive (false);
        _reach?.Invoke ();
    }

    private IEnumerator FlyToTarget (RectTransform _rectTransform, Vector3 _origin, Vector3 _destination, float duration) {
        float i = 0.0f;
        // For example, a duration of 0.5 gives a rate of 2, so at 60 fps i grows by about 0.033
        // per frame and the flight takes about 30 frames.
        float rate = 1.0f / duration;
        while (i < 1.0f) {
            // i may overshoot 1 on the last frame. Mathf.SmoothStep clamps t to 0..1, so the
            // object still lands exactly on the destination. z is kept from the current position.
            i += Time.unscaledDeltaTime * rate;
            _rectTransform.position = new Vector3 (Mathf.Lerp (_origin.x, _destination.x, Mathf.SmoothStep (0f, 1, i)), Mathf.Lerp (_origin.y, _destination.y, Mathf.SmoothStep (0f, 1, i)), _rectTransform.position.z);
            yield return null;
        }
    }

    public void FlyBezier (Vector3 _origin, Vector3 _destination, float _duration, Vector2 _size, Sprite _sprite, bool _spin = false, Action _reach = null) {
        spin = _spin;
        icon.sprite = _sprite;
        gameObject.GetComponent<RectTransform> ().position = _origin;
        rectTransform.sizeDelta = _size;
        gameObject.SetActive (true);
        StartCoroutine (FlyBezierCorou (gameObject.GetComponent<RectTransform> ().position, _destination, _duration, _reach));
    }

    private IEnumerator FlyBezierCorou (Vector3 _initialPos, Vector3 _destination, float _duration, Action _reach = null) {
        // The integer Range excludes its maximum, so rand is 0 or 1 and exactly one branch runs.
        int rand = UnityEngine.Random.Range (0, 2);
        if (rand == 0) {
            // The control point is the midpoint moved one unit down and 0 to 2 units left. For
            // origin (0,0,0) and destination (4,4,0) it is (2-r, 1, 0), so the curve bows down and
            // left.
            yield return StartCoroutine (FlyBezierToTarget (rectTransform, 														
														_initialPos, 														
														(_initialPos + _destination) * 0.5f + Vector3.down + Vector3.left * UnityEngine.Random.Range (0.0f, 2.0f),														
														_destination, 														
														_duration)); 
        }
        if (rand == 1) {
            // The control point is the midpoint moved 0 to 2 units up and one unit right, so the
            // curve bows up and right.
            yield return StartCoroutine (FlyBezierToTarget (rectTransform, 														
														_initialPos, 														
														(_initialPos + _destination) * 0.5f + Vector3.up * UnityEngine.Random.Range (0.0f, 2.0f) + Vector3.right,														
														_destination, 														
														_duration));
        }
        gameObject.SetActive (false);
        spin = false;
        _reach?.Invoke ();
    }

    private IEnumerator FlyBezierToTarget (RectTransform _rectTransform, Vector3 _origin, Vector3 _midPos, Vector3 _destination, float duration) {
        float i = 0.0f;
        float rate = 1.0f / duration;
        while (i < 1.0f) {
            // Clamping at 1 makes the last evaluated point exactly the destination. There is no
            // easing, so the curve parameter advances evenly in time.
            i = Mathf.Min (1.0f, i + Time.unscaledDeltaTime * rate);
            // Quadratic Bezier (1-i)²·P0 + 2(1-i)i·P1 + i²·P2. At i = 0.5 this gives 0.25·origin +
            // 0.5·mid + 0.25·destination.
            _rectTransform.position = Mathf.Pow (1 - i, 2) * _origin + 2 * (1 - i) * i * _midPos + Mathf.Pow (i, 2) * _destination;
            yield return null;
        }
    }
}

/*
 * Coroutine helpers that tween a transform's position, rotation, Euler angles or scale, or a
 * camera's orthographic size, over a given duration. Each keeps a normalised timer advanced by
 * Time.deltaTime / _duration per frame, sets the value by Lerp from a start to the end, and yields
 * one frame. Overloads without a start read the current value once when the coroutine first runs;
 * overloads with a start begin from that value, jumping close to it on the first frame. They are
 * meant to be run with StartCoroutine.
 */
using System.Collections;
using UnityEngine;

public class LerpCoroutine
{
    /// <summary>
    /// Duration 0.5 at 60 fps adds about 0.033 per frame, so about 30 frames; the last step
    /// overshoots 1, and Lerp clamps it so the end position is reached exactly.
    /// </summary>
    public static IEnumerator LerpLocalPosition(Transform _transform, Vector3 _endPos, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        Vector3 initialPosition = _transform.localPosition;

        // With a duration of 0 and a non-zero frame time the step is infinite, so the first frame
        // lands on the end value and the loop ends.
        while (timer < 1f)
        {
            // Progress follows scaled frame time, so with Time.timeScale at 0 the tween does not
            // advance.
            timer += Time.deltaTime / _duration;
            // Blends from the cached start, not the moving current position, so the motion is
            // linear rather than easing out.
            _transform.localPosition = Vector3.Lerp(initialPosition, _endPos, timer);

            // The value is set before yielding, so the first step happens on the frame the
            // coroutine starts.
            yield return null;
        }
    }

    /// <summary>
    /// Same loop, but starts from _startPos rather than the transform's current local position.
    /// </summary>
    public static IEnumerator LerpLocalPosition(Transform _transform, Vector3 _startPos, Vector3 _endPos, float _duration)
    {
        float timer = 0;
        Vector3 initialPosition = _startPos;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.localPosition = Vector3.Lerp(initialPosition, _endPos, timer);

            yield return null;
        }
    }

    /// <summary>
    /// Works through transform.position, so the path is a straight line in world coordinates even
    /// if the parent moves.
    /// </summary>
    public static IEnumerator LerpWorldPosition(Transform _transform, Vector3 _endPos, float _duration)
    {
        float timer = 0;
        Vector3 initialPosition = _transform.position;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.position = Vector3.Lerp(initialPosition, _endPos, timer);

            yield return null;
        }
    }

    /// <summary>
    /// World-space version starting from _startPos.
    /// </summary>
    public static IEnumerator LerpWorldPosition(Transform _transform, Vector3 _startPos, Vector3 _endPos, float _duration)
    {
        float timer = 0;
        Vector3 initialPosition = _startPos;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.position = Vector3.Lerp(initialPosition, _endPos, timer);

            yield return null;
        }
    }

    /// <summary>
    /// Quaternion.Lerp normalises a straight blend of the two rotations, so the angular speed is
    /// not constant over the tween.
    /// </summary>
    public static IEnumerator LerpLocalRotation(Transform _transform, Quaternion _endRot, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        Quaternion initialRotation = _transform.localRotation;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.localRotation = Quaternion.Lerp(initialRotation, _endRot, timer);

            yield return null;
        }
    }

    /// <summary>
    /// Starts from _startRot instead of the current local rotation.
    /// </summary>
    public static IEnumerator LerpLocalRotation(Transform _transform, Quaternion _startRot, Quaternion _endRot, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        Quaternion initialRotation = _startRot;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.localRotation = Quaternion.Lerp(initialRotation, _endRot, timer);

            yield return null;
        }
    }

    /// <summary>
    /// World-rotation version of the same blend, reading transform.rotation once at the start.
    /// </summary>
    public static IEnumerator LerpWorldRotation(Transform _transform, Quaternion _endRot, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        Quaternion initialRotation = _transform.rotation;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.rotation = Quaternion.Lerp(initialRotation, _endRot, timer);

            yield return null;
        }
    }

    public static IEnumerator LerpWorldRotation(Transform _transform, Quaternion _startRot, Quaternion _endRot, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        Quaternion initialRotation = _startRot;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.rotation = Quaternion.Lerp(initialRotation, _endRot, timer);

            yield return null;
        }
    }

    /// <summary>
    /// Euler angles blend component by component, so going from 350 to 10 degrees turns 340 degrees
    /// through 180 rather than 20, unlike the quaternion overloads.
    /// </summary>
    public static IEnumerator LerpLocalEulerAngle(Transform _transform, Vector3 _endEulerAngle, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        // Unity reports these angles in the 0 to 360 range, so a rotation of -10 is read back as
        // 350.
        Vector3 initialEulerAngle = _transform.localEulerAngles;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.localEulerAngles = Vector3.Lerp(initialEulerAngle, _endEulerAngle, timer);

            yield return null;
        }
    }

    /// <summary>
    /// Starts from _startEulerAngle exactly as given, so its range is kept.
    /// </summary>
    public static IEnumerator LerpLocalEulerAngle(Transform _transform, Vector3 _startEulerAngle, Vector3 _endEulerAngle, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        Vector3 initialEulerAngle = _startEulerAngle;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.localEulerAngles = Vector3.Lerp(initialEulerAngle, _endEulerAngle, timer);

            yield return null;
        }
    }

    /// <summary>
    /// World Euler angles, with the same component-wise blend.
    /// </summary>
    public static IEnumerator LerpWorldEulerAngle(Transform _transform, Vector3 _endEulerAngle, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        Vector3 initialEulerAngle = _transform.eulerAngles;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.eulerAngles = Vector3.Lerp(initialEulerAngle, _endEulerAngle, timer);

            yield return null;
        }
    }

    public static IEnumerator LerpWorldEulerAngle(Transform _transform, Vector3 _startEulerAngle, Vector3 _endEulerAngle, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        Vector3 initialEulerAngle = _startEulerAngle;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.eulerAngles = Vector3.Lerp(initialEulerAngle, _endEulerAngle, timer);

            yield return null;
        }
    }

    /// <summary>
    /// Tweens orthographicSize with Mathf.Lerp, reading the camera's current size once at the
    /// start.
    /// </summary>
    public static IEnumerator LerpCameraOrthoSize(Camera _camera, float _endSize, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        float initialSize = _camera.orthographicSize;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _camera.orthographicSize = Mathf.Lerp(initialSize, _endSize, timer);

            yield return null;
        }
    }

    /// <summary>
    /// Same, starting from _startSize.
    /// </summary>
    public static IEnumerator LerpCameraOrthoSize(Camera _camera, float _startSize, float _endSize, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        float initialSize = _startSize;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _camera.orthographicSize = Mathf.Lerp(initialSize, _endSize, timer);

            yield return null;
        }
    }

    /// <summary>
    /// Scales component by component, so every axis reaches its end size at the same moment.
    /// </summary>
    public static IEnumerator LerpLocalScale(Transform _transform, Vector3 _endScale, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        Vector3 initialScale = _transform.localScale;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.localScale = Vector3.Lerp(initialScale, _endScale, timer);

            yield return null;
        }
    }

    /// <summary>
    /// Starts from _startScale.
    /// </summary>
    public static IEnumerator LerpLocalScale(Transform _transform, Vector3 _startScale, Vector3 _endScale, float _duration)
    {
        // Initialise so we don't need to access the transform each time.
        float timer = 0;
        Vector3 initialScale = _startScale;

        while (timer < 1f)
        {
            timer += Time.deltaTime / _duration;
            _transform.localScale = Vector3.Lerp(initialScale, _endScale, timer);

            yield return null;
        }
    }
}

/*
 * Static wrappers over Input that look only at the first touch (index 0) for its phase and screen
 * position, and project that position through a camera into a ray or a world point.
 */
using UnityEngine;

public static class TouchDetect
{
    private static bool HaveTouch
    {
        get { return Input.touchCount > 0; }
    }

    public static Touch CurrentTouch
    {
        get { return Input.GetTouch(0); }
    }

    public static bool TouchStart()
    {
        if (HaveTouch)
        {
            return CurrentTouch.phase == TouchPhase.Began;
        }
        return false;
    }

    public static bool Touching()
    {
        if (HaveTouch)
        {
            var currentTouch = CurrentTouch;
            // Canceled counts neither here nor as an end.
            return currentTouch.phase == TouchPhase.Stationary ||
                    currentTouch.phase == TouchPhase.Moved;
        }
        return false;
    }

    public static bool TouchEnd()
    {
        if (HaveTouch)
        {
            return CurrentTouch.phase == TouchPhase.Ended;
        }
        return false;
    }

    public static Vector2 TouchPosition
    {
        get
        {
            // With no touch the position is the screen's bottom-left origin, and the camera
            // helpers then project that point.
            if (!HaveTouch)
                return Vector2.zero;
            return CurrentTouch.position;
        }
    }

    public static Ray RayFromScreenToTouchPosition(Camera _camera)
    {
        return _camera.ScreenPointToRay(TouchPosition);
    }

    public static Vector3 ScreenToWorld(Camera _camera)
    {
        // The 2D position gives z = 0, the distance from the camera; the next overload sets that
        // depth.
        return _camera.ScreenToWorldPoint(TouchPosition);
    }

    public static Vector3 ScreenToWorld(Camera _camera, float _distanceFromCamera)
    {
        Vector2 touchPos = TouchPosition;
        return _camera.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, _distanceFromCamera));
    }
}

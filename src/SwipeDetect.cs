/*
 * Detects a swipe from two successive positions passed to CheckSwipe: if the larger axis of
 * movement is above swipeThreshold, it picks up, down, left or right and invokes the matching
 * callback. The position is stored as previous after every call, so only movement between
 * consecutive calls counts.
 */
using UnityEngine;
using System;

public class SwipeDetect
{
    private Vector2 currentPos;
    private Vector2 previousPos;

    /// <summary>
    /// In the same units as the positions given, so with screen positions this means 50 pixels of
    /// movement within one call.
    /// </summary>
    public float swipeThreshold = 50;

    public Action OnSwipeDown;
    public Action OnSwipeUp;
    public Action OnSwipeLeft;
    public Action OnSwipeRight;

    public SwipeDetect(Vector2 _currentPos)
    {
        this.currentPos = _currentPos;
        this.previousPos = _currentPos;

        this.OnSwipeDown = null;
        this.OnSwipeUp = null;
        this.OnSwipeLeft = null;
        this.OnSwipeRight = null;
    }

    public void CheckSwipe(Vector2 _currentPos)
    {
        DetectSwipe(_currentPos);
    }

    private void DetectSwipe(Vector2 _currentPos)
    {
        currentPos = _currentPos;

        // Previous (0,0), current (30,80): vertical 80 beats both 50 and 30, so OnSwipeUp fires;
        // equal movement on both axes fires nothing.
        if (VerticalMove() > swipeThreshold && VerticalMove() > HorizontalMove())
        {
            // Swipe up
            if (currentPos.y - previousPos.y > 0)
            {
                if(OnSwipeUp != null)
                    OnSwipeUp();
            }
            // Swipe down
            else if (currentPos.y - previousPos.y < 0)
            {
                if(OnSwipeDown != null)
                    OnSwipeDown();
            }
        }
        else if (HorizontalMove() > swipeThreshold && HorizontalMove() > VerticalMove())
        {
            // Swipe right
            if (currentPos.x - previousPos.x > 0)
            {
                if (OnSwipeRight != null)
                    OnSwipeRight();
            }
            // Swipe left
            else if (currentPos.x - previousPos.x < 0)
            {
                if (OnSwipeLeft != null)
                    OnSwipeLeft();
            }
        }

        // Updated even when nothing fired.
        previousPos = currentPos;
    }

    private float VerticalMove()
    {
        return Mathf.Abs(currentPos.y - previousPos.y);
    }

    private float HorizontalMove()
    {
        return Mathf.Abs(currentPos.x - previousPos.x);
    }
}

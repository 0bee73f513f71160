/*
 * Moves an orthographic camera and sets its size from a database chosen by player level and screen
 * aspect band, easing to new values whenever the level changes. Start loads the database,
 * subscribes to level changes and runs the first transition, and OnDestroy unsubscribes.
 * Subscribed handlers are called when a transition finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GamePlay;
using UnityEngine;
using Outfit;

public class GameCameraResizer : MonoBehaviour
{
    [SerializeField] private Camera cam;

    private EventHandler OnCameraResized;
    
    private CameraPositionDatabase cameraPositionDb;
    private Coroutine runningCorou;

    /// <summary>
    /// Height divided by width: 2340x1080 gives about 2.17 (19.5:9 band), 1920x1080 gives about
    /// 1.78 (16:9 band), and 1024x768 gives about 1.33 (4:3 band).
    /// </summary>
    private float AspectRatio => (float) Screen.height / (float) Screen.width;

    private UnityEngine.Vector3 CameraPosition
    {
        get
        {
            var aspectRatio = AspectRatio;

            // Before Start loads the database, this returns the zero vector, just as CameraSize
            // returns 0.
            if (cameraPositionDb == null)
                return default;

            if (aspectRatio >= 2)
                return cameraPositionDb.GetCameraPositionData_19_5_9(PlayerLevel.Value).pos;
            else if (aspectRatio >= 1.6)
                return cameraPositionDb.GetCameraPositionData_16_9(PlayerLevel.Value).pos;
            else
                return cameraPositionDb.GetCameraPositionData_4_3(PlayerLevel.Value).pos;
        }
    }

    private float CameraSize
    {
        get
        {
            var aspectRatio = AspectRatio;
            
            if (cameraPositionDb == null)
                return 0;
            
            if(aspectRatio >= 2)
                return cameraPositionDb.GetCameraPositionData_19_5_9(PlayerLevel.Value).size;
            else if (aspectRatio >= 1.6)
                return cameraPositionDb.GetCameraPositionData_16_9(PlayerLevel.Value).size;
            else
                return cameraPositionDb.GetCameraPositionData_4_3(PlayerLevel.Value).size;
        }
    }

    private void Start()
    {
        cameraPositionDb = (CameraPositionDatabase)JsonDatabase<CameraPosition>.Instance;
        PlayerLevel.OnValueChanged += PlayerLevel_OnValueChanged_Handler;
        UpdateCamera();
    }

    private void OnDestroy()
    {
        PlayerLevel.OnValueChanged -= PlayerLevel_OnValueChanged_Handler;
    }

    private void SetCamera()
    {
        transform.position = CameraPosition;
        cam.orthographicSize = CameraSize;
    }

    private void UpdateCamera()
    {
        // Stopping the running transition keeps two coroutines from fighting. The new one eases
        // from wherever the camera is at that moment.
        if (runningCorou != null)
            StopCoroutine(runningCorou);

        runningCorou = StartCoroutine(MoveCamera(transform, transform.position, CameraPosition, cam, cam.orthographicSize, CameraSize, 0.5f));
    }

	private IEnumerator MoveCamera(Transform _transform, Vector3 _origin, Vector3 _destination,
        Camera _camera, float _oriSize, float _targetSize, float _lerpDuration, Action _lerpDone = null)
	{
		float i = 0;
		// The progress value i goes from 0 to 1 over _lerpDuration seconds. SmoothStep clamps it,
		// so a final step past 1 still lands exactly on the target.
		float rate = 1 / _lerpDuration;

		while (i < 1f) {
			i += Time.deltaTime * rate;
            _transform.position = Vector3.Lerp (_origin, _destination, Mathf.SmoothStep (0f, 1f, i));
            _camera.orthographicSize = Mathf.Lerp(_oriSize, _targetSize, Mathf.SmoothStep(0f, 1f, i));
			yield return null;
		}

		_lerpDone?.Invoke();
        // This fires only when a transition runs to the end. A transition stopped by a newer level
        // change never raises it.
        OnCameraResized?.Invoke(this, EventArgs.Empty);
	}

    private void PlayerLevel_OnValueChanged_Handler(int _valueChange)
    {
        UpdateCamera();
    }

    public void SubscribeOnCameraResized(EventHandler Handler)
    {
        OnCameraResized += Handler;
    }
    
    public void UnsubscribeOnCameraResized(EventHandler Handler)
    {
        OnCameraResized -= Handler;
    }
}

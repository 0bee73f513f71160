/*
 * Saves a screenshot to the device gallery. Screenshot checks write permission and, only when it
 * is granted, starts a coroutine. The coroutine hides and shows the configured objects, waits for
 * the frame to render, captures the screen, saves it to the album, then restores each object's
 * earlier active state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenshotManager : MonoBehaviour
{
    [SerializeField] private string photoAlbumName = "Handbag Merge 3";
    [SerializeField] private GameObject screenshotFlash;

    [Space(10)]
    [SerializeField] private GameObject[] deactivateOnScreenshotObjs;
    [SerializeField] private GameObject[] activateOnScreenshotObjs;

    /// <summary>
    /// Active states saved before the capture, parallel to the two object arrays, so the restore
    /// puts each object back as it was.
    /// </summary>
    private bool[] deactivateOnScreenshotStates, activateOnScreenshotStates;

    private void Start()
    {
        deactivateOnScreenshotStates = new bool[deactivateOnScreenshotObjs.Length];
        activateOnScreenshotStates = new bool[activateOnScreenshotObjs.Length];
    }

    public void Screenshot()
    {
        NativeGallery.Permission permission = NativeGallery.CheckPermission(readPermissionOnly: false);

        if (permission == NativeGallery.Permission.Granted)
        {
            StartCoroutine(TakeScreenshotCorou());
        }
        else if (permission == NativeGallery.Permission.ShouldAsk)
        {
            // This call only asks for permission and takes no picture; the player has to trigger
            // Screenshot again after granting it.
            NativeGallery.RequestPermission(readPermissionOnly: false);
        }
        else
        {
            Debug.Log("Permission denied.");
        }
    }

    private IEnumerator TakeScreenshotCorou()
    {
        PreScreenshotActions();
        // Waiting for end of frame lets the changed objects render before the pixels are read.
        yield return new WaitForEndOfFrame();
        
        Texture2D screenshotTexture = TakeScreenshot();
        NativeGallery.SaveImageToGallery(screenshotTexture, photoAlbumName, "Screenshot {0}.png");
        Destroy(screenshotTexture);
        yield return new WaitForEndOfFrame();

        PostScreenshotActions();
    }

    private Texture2D TakeScreenshot()
    {
        if (screenshotFlash != null)
        {
            screenshotFlash.SetActive(true);
        }

        // Reads the whole screen into an RGB texture without alpha or mipmaps; Apply commits the
        // read pixels to the texture.
        Texture2D screenshotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshotTexture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        screenshotTexture.Apply();
        return screenshotTexture;
    }



    private void PreScreenshotActions()
    {
        for (int i = 0; i < deactivateOnScreenshotObjs.Length; i++)
        {
            deactivateOnScreenshotStates[i] = deactivateOnScreenshotObjs[i].activeSelf;
            deactivateOnScreenshotObjs[i].SetActive(false);
        }

        for (int i = 0; i < activateOnScreenshotObjs.Length; i++)
        {
            activateOnScreenshotStates[i] = activateOnScreenshotObjs[i].activeSelf;
            activateOnScreenshotObjs[i].SetActive(true);
        }
    }

    private void PostScreenshotActions()
    {
        for (int i = 0; i < deactivateOnScreenshotObjs.Length; i++)
        {
            deactivateOnScreenshotObjs[i].SetActive(deactivateOnScreenshotStates[i]);
        }

        for (int i = 0; i < activateOnScreenshotObjs.Length; i++)
        {
            activateOnScreenshotObjs[i].SetActive(activateOnScreenshotStates[i]);
        }
    }
}

/*
 * Stand-in for the NativeGallery plug-in. No device gallery here: write permission is granted once
 * asked for, and a saved image is counted into its album, printing one line.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied, Granted, ShouldAsk }

    static Permission permission = Permission.ShouldAsk;
    static readonly Dictionary<string, int> albums = new Dictionary<string, int>();

    public static Permission CheckPermission(bool readPermissionOnly = false) => permission;

    public static Permission RequestPermission(bool readPermissionOnly = false)
    {
        permission = Permission.Granted;
        Debug.Log("[gallery] permission granted");
        return permission;
    }

    public static Permission SaveImageToGallery(Texture2D image, string album, string filenameFormat)
    {
        albums[album] = albums.TryGetValue(album, out int count) ? count + 1 : 1;
        Debug.Log($"[gallery] saved {string.Format(filenameFormat, albums[album])} ({image.width}x{image.height}) to {album}");
        return permission;
    }
}

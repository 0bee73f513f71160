/*
 * Plain data holders for per-level camera settings: for each of the 16_9, 19_5_9 and 4_3 groups, a
 * camera size plus the position as a float array, a Vector3 and a CameraPositionData.
 */
using UnityEngine;

public class CameraPositionData
{
    public float size;
    public Vector3 pos;
}

[System.Serializable]
public class CameraPosition
{
    public int level;
    public float cameraSize_16_9;
    public float[] cameraPosPlain_16_9;
    public Vector3 cameraPos_16_9;
    public CameraPositionData data_16_9;

    public float cameraSize_19_5_9;
    public float[] cameraPosPlain_19_5_9;
    public Vector3 cameraPos_19_5_9;
    public CameraPositionData data_19_5_9;

    public float cameraSize_4_3;
    public float[] cameraPosPlain_4_3;
    public Vector3 cameraPos_4_3;
    public CameraPositionData data_4_3;
}

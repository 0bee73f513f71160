/*
 * Builds camera size and position pairs for three screen aspect ratios (16:9, 19.5:9, 4:3) from
 * JSON-loaded CameraPosition entries and looks them up by level. InitialiseAdditionalData turns
 * each plain float array into a Vector3 and packs it with the matching size; the three getters
 * share one lookup rule.
 */
using UnityEngine;

public class CameraPositionDatabase : JsonDatabase<CameraPosition>
{
    public override void LoadSaveData()
    {

    }

    protected override void CheckDataError(CameraPosition data)
    {

    }

    /// <summary>
    /// Each plain position array needs at least three elements, read as x, y and z.
    /// </summary>
    protected override void InitialiseAdditionalData(CameraPosition data)
    {
        data.cameraPos_16_9 = new Vector3(data.cameraPosPlain_16_9[0], data.cameraPosPlain_16_9[1], data.cameraPosPlain_16_9[2]);
        data.data_16_9 = new CameraPositionData()
        {
            size = data.cameraSize_16_9,
            pos = data.cameraPos_16_9
        };

        data.cameraPos_19_5_9 = new Vector3(data.cameraPosPlain_19_5_9[0], data.cameraPosPlain_19_5_9[1], data.cameraPosPlain_19_5_9[2]);
        data.data_19_5_9 = new CameraPositionData()
        {
            size = data.cameraSize_19_5_9,
            pos = data.cameraPos_19_5_9
        };

        data.cameraPos_4_3 = new Vector3(data.cameraPosPlain_4_3[0], data.cameraPosPlain_4_3[1], data.cameraPosPlain_4_3[2]);
        data.data_4_3 = new CameraPositionData()
        {
            size = data.cameraSize_4_3,
            pos = data.cameraPos_4_3
        };
    }

    /// <summary>
    /// A level above the entry count returns the last entry, treating levels as 1 to N in array
    /// order; otherwise an exact level match is searched. Example: with 10 entries, level 12 gives
    /// entry 9. No match logs a warning and returns null.
    /// </summary>
    public CameraPositionData GetCameraPositionData_16_9(int _level)
    {
        if (_level > datas.Length)
        {
            return datas[datas.Length - 1].data_16_9;
        }
        else
        {
            for (int i = 0; i < datas.Length; i++)
            {
                CameraPosition data = datas[i];
                if (data.level == _level)
                {
                    return data.data_16_9;
                }
            }
        }
        Debug.LogWarning("[CameraPositionDatabase.cs] CameraPosition with level " + _level + " not found.");
        return null;
    }

    /// <summary>
    /// Same lookup as the 16:9 getter.
    /// </summary>
    public CameraPositionData GetCameraPositionData_19_5_9(int _level)
    {
        if (_level > datas.Length)
        {
            return datas[datas.Length - 1].data_19_5_9;
        }
        else
        {
            for (int i = 0; i < datas.Length; i++)
            {
                CameraPosition data = datas[i];
                if (data.level == _level)
                {
                    return data.data_19_5_9;
                }
            }
        }
        Debug.LogWarning("[CameraPositionDatabase.cs] CameraPosition with level " + _level + " not found.");
        return null;
    }

    /// <summary>
    /// Same lookup as the 16:9 getter.
    /// </summary>
    public CameraPositionData GetCameraPositionData_4_3(int _level)
    {
        if (_level > datas.Length)
        {
            return datas[datas.Length - 1].data_4_3;
        }
        else
        {
            for (int i = 0; i < datas.Length; i++)
            {
                CameraPosition data = datas[i];
                if (data.level == _level)
                {
                    return data.data_4_3;
                }
            }
        }
        Debug.LogWarning("[CameraPositionDatabase.cs] CameraPosition with level " + _level + " not found.");
        return null;
    }
}

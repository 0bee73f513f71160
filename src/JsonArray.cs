/*
 * Loads a Resources text asset holding a JSON array, wraps it as the array field for JsonUtility,
 * and returns it, or null if missing.
 */
using UnityEngine;

public class JsonArray<T>
{
    public T[] array;

    public static T[] GetJsonArray(string _jsonFilePath)
    {
        TextAsset textAsset = Resources.Load<TextAsset>(_jsonFilePath);
        if (textAsset != null)
        {
            return JsonUtility.FromJson<JsonArray<T>>("{\"array\":" + textAsset.text + "}").array;
        }
        else
        {
            return null;
        }
    }
}

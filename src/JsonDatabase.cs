/*
 * Base component that loads an array of T from Resources/JsonData in Awake, lets the subclass fill
 * extra fields and validate each entry, then calls the subclass's LoadSaveData in Start, after all
 * Awakes have run.
 */
using UnityEngine;

public abstract class JsonDatabase<T> : MonoBehaviour
{
    /// <summary>
    /// Static per constructed type, so each JsonDatabase&lt;T&gt; has its own Instance; only the
    /// first one to wake sets it.
    /// </summary>
    public static JsonDatabase<T> Instance { get; private set; }

    [Tooltip("File to be stored under Assets/Resources/JsonData/")]
    public string jsonDataFileName;
    [Space(10)]
    public T[] datas;

    protected virtual void Awake()
    {
        if (Instance == null)
            Instance = this;

        datas = JsonArray<T>.GetJsonArray("JsonData/" + jsonDataFileName);
        // A missing file leaves datas null and skips both passes.
        if (datas != null)
        {
            InitialiseAdditionalDatas();
            CheckDatasError();
        }
    }

    protected virtual void Start()
    {
        LoadSaveData();
    }

    public abstract void LoadSaveData();

    public T GetRandomData()
    {
        return datas[Random.Range(0, datas.Length)];
    }

    private void InitialiseAdditionalDatas()
    {
        for (int i = 0; i < datas.Length; i++)
            InitialiseAdditionalData(datas[i]);
    }

    private void CheckDatasError()
    {
        for (int i = 0; i < datas.Length; i++)
            CheckDataError(datas[i]);
    }

    protected abstract void InitialiseAdditionalData(T data);

    protected abstract void CheckDataError(T data);
}

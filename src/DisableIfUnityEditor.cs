using UnityEngine;

public class DisableIfUnityEditor : MonoBehaviour
{
    private void Start()
    {
#if UNITY_EDITOR
        gameObject.SetActive(false);
#endif
    }
}

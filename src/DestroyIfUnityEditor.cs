using UnityEngine;

public class DestroyIfUnityEditor : MonoBehaviour
{
    private void Start()
    {
#if UNITY_EDITOR
        Destroy(gameObject);
#endif
    }
}

using UnityEngine;

public class DestroyIfReleaseBuild : MonoBehaviour
{
    private void Start()
    {
#if !DEVELOPMENT_BUILD
        Destroy(gameObject);
#endif
    }
}

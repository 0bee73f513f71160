using UnityEngine;

public class DisableIfReleaseBuild : MonoBehaviour
{
    private void Start()
    {
#if !DEVELOPMENT_BUILD
        gameObject.SetActive(false);
#endif
    }
}

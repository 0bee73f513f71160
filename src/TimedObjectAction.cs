/*
 * Each time it is enabled, after timeToAction seconds the object either destroys itself or
 * deactivates, depending on isDestroy.
 */
using UnityEngine;

public class TimedObjectAction : MonoBehaviour
{
    [SerializeField] private float timeToAction;
    [SerializeField] private bool isDestroy;

    void OnEnable()
    {
        Invoke("DoAction", timeToAction);
    }

    private void DoAction()
    {
        if (isDestroy)
            Destroy(gameObject);
        else
            gameObject.SetActive(false);
    }
}

using UnityEngine;

public class ShelfFullPanel : MonoBehaviour
{
    public static ShelfFullPanel Instance { get; private set; } = null;
    [SerializeField]GameObject obj;
    void Awake(){
        if(Instance == null){
            Instance = this;
        }
    }
    
    /// <summary>
    /// This will only be trigger when spawning function cannot find enough empty slot for spawning result.
    /// </summary>
    public void Show(){
        obj.SetActive(true);
    }
}

/*
 * Alternates an Animator between its Open and Close states on each toggle call, playing Open first
 * because isOpen starts false.
 */
using UnityEngine;


public class GalleryDetailObjectBehaviour : MonoBehaviour
{
    private Animator anim;

    private readonly string openAnimStateName = "Open";
    private readonly string closeAnimStateName = "Close";

    private bool isOpen;

    private void Start()
    {
        anim = GetComponent<Animator>();
    }

    public void ToggleObjectState()
    {
        anim.Play(isOpen ? closeAnimStateName : openAnimStateName);
        isOpen = !isOpen;
    }
}

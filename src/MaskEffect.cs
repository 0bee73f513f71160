/*
 * Post-processes the attached camera's image by blitting it through mat, also while editing.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class MaskEffect : MonoBehaviour
{
    public Material mat;

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Graphics.Blit(src, dest, mat);
    }
}

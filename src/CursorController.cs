/*
 * Replaces the system mouse pointer with a UI image. The image follows the mouse every frame and
 * shows a different sprite while the left button is held.
 */
using UnityEngine;
using UnityEngine.UI;

public class CursorController : MonoBehaviour
{
    [SerializeField]
    private Camera cursorCamera;
    [SerializeField]
    private Image cursorImage;

    [SerializeField]
    private Sprite upSprite;
    [SerializeField]
    private Sprite downSprite;

    private Vector3 cursorPos;

    [SerializeField]
    private Vector2 offset = new Vector2(0, 0);

    private void Start()
    {
        Cursor.visible = false;
    }
    
    private void Update()
    {
        // Converts the mouse's screen pixels to world space through cursorCamera. It then adds the
        // offset and flattens z to 0.
        cursorPos = cursorCamera.ScreenToWorldPoint(Input.mousePosition);
        gameObject.GetComponent<RectTransform>().position =
            new Vector3(cursorPos.x + offset.x, cursorPos.y + offset.y, 0);

        // The down sprite is set only on the frame the press starts, and the up sprite only on the
        // frame it ends.
        if (Input.GetMouseButtonDown(0))
        {
            cursorImage.sprite = downSprite;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            cursorImage.sprite = upSprite;
        }
    }
}

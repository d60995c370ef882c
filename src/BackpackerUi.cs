/*
 * Lets a backpack item be dragged between slots: when the drag starts, the item moves up to the
 * root "Ui" transform and then follows the mouse. On release it either swaps places with a
 * "PlayerItem" under the pointer or snaps back to the slot it came from. The raycast-filter flag
 * links these steps by hiding the item from pointer raycasts while it is being dragged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BackpackerUi : MonoBehaviour,IBeginDragHandler,IDragHandler,IEndDragHandler,ICanvasRaycastFilter
{
    /// <summary>
    /// Found by name once, then shared by every instance.
    /// </summary>
    private static Transform canvasTra;

    /// <summary>
    /// The slot the item left when the drag began; the item goes back here, or the swapped item
    /// moves here.
    /// </summary>
    private Transform nowParent;

    private Camera canvasCamera;

    private bool isRaycastLocationValid = true;

    public void OnBeginDrag(PointerEventData eventData)
    {
        if(canvasTra == null)
        {
            canvasTra=GameObject.Find("Ui").transform;
        }

        canvasCamera = canvasTra.GetComponentInChildren<Camera>();

        nowParent = transform.parent;
        // SetParent makes the item the root's last child, so it is drawn after the other slots
        // while dragged.
        transform.SetParent(canvasTra);

        // Turned off so the end-of-drag raycast hits whatever lies under the item rather than the
        // item itself.
        isRaycastLocationValid = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        GameObject obj=eventData.pointerCurrentRaycast.gameObject;

        if (obj != null)
        {
            if (obj.tag.Equals("PlayerItem"))
            {
                // Swap: the dragged item takes the hit item's slot, and the hit item moves into
                // the slot the drag started from.
                SetParentAndPosition(transform,obj.transform.parent);
                SetParentAndPosition(obj.transform, nowParent);
            }
            else
            {
                SetParentAndPosition(transform, nowParent);
            }
        }
        else
        {
            SetParentAndPosition(transform, nowParent);
        }

        isRaycastLocationValid = true;
    }

    private void SetParentAndPosition(Transform child,Transform parent)
    {
        child.SetParent(parent);
        // Copying the parent's position centres the child on its slot.
        child.position = parent.position;
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // False only between OnBeginDrag and OnEndDrag.
        return isRaycastLocationValid; 
    }
}

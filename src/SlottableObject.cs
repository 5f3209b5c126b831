using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drag-and-drop UI object that snaps to free slots under the pointer and links to them when the
/// drag ends.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class SlottableObject : BaseBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public delegate bool CanSlotDelegate(Slot newSlot);

    public Slot ConnectedSlot { get; set; }

    // Assign delegate to test if we can enter the slot
    public CanSlotDelegate CanSlot { get; set; }

    RectTransform thisRect;
    Vector2 currentPosition;
    Vector2 lastPointerPosition;

    // Called once on script load
    void Awake()
    {
        thisRect = GetComponent<RectTransform>();
        if (thisRect == null) LogError("RectTranform component not found!");
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        if (!enabled)
        {
            return;
        }

        // Movement follows pointer deltas, so the grab offset from the object's centre is kept.
        lastPointerPosition = eventData.position;
        currentPosition = thisRect.position;

        // If attached to a slot, disconnect
        if (ConnectedSlot != null)
        {
            // Frees the old slot at once so this object can be dropped back into the slot it left.
            ConnectedSlot.ConnectedSlottable = null;
            ConnectedSlot = null;
        }
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (!enabled)
        {
            return;
        }

        // Drag object along
        moveDraggable(eventData.position);

        // Detect overlap of slots
        if (!detectSlots(eventData.position))
        {
            // If not detected, unassign the slot
            ConnectedSlot = null;
        }
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        if (!enabled)
        {
            return;
        }
        // Connect to slot
        if (ConnectedSlot != null)
        {
            // The slot side of the link is set only on release, so a slot under a passing drag
            // stays free.
            ConnectedSlot.ConnectedSlottable = this;
        }
    }

    // Disconnect from slot
    public void Disconnect()
    {
        if (ConnectedSlot != null)
        {
            ConnectedSlot.ConnectedSlottable = null;
            ConnectedSlot = null;
        }
    }

    // Move tranform according to how much pointer has moved
    void moveDraggable(Vector2 pointerPosition)
    {
        // Calculate delta
        Vector2 delta = pointerPosition - lastPointerPosition;
        currentPosition += delta;
        setPosition(currentPosition);
        lastPointerPosition = pointerPosition;
    }

    // Returns true if a slot is detected in the direction of the players' cursor
    bool detectSlots(Vector2 pointerPosition)
    {
        Collider2D[] newSlotColliders = Physics2D.OverlapPointAll(pointerPosition);
        // Takes the first overlapping slot that accepts the object; overlap order decides between
        // stacked slots.
        foreach (Collider2D newSlotCollider in newSlotColliders)
        {
            Slot newSlot = newSlotCollider.GetComponent<Slot>();
            if (newSlot != null)
            {
                if (moveToSlot(newSlot))
                {
                    ConnectedSlot = newSlot;
                    return true;
                }
            }
        }
        return false;
    }

    bool moveToSlot(Slot newSlot)
    {
        // Disabled slot components reject drops.
        if (!newSlot.enabled)
        {
            return false;
        }
        // If connected to a sleeve, make sure its the right one
        if (CanSlot != null && !CanSlot(newSlot))
        {
            return false;
        }
        // If slot available
        if (newSlot.ConnectedSlottable == null)
        {
            // Snapping here means a hovered valid slot holds the object in place until the pointer
            // leaves it.
            setPosition(newSlot.ScreenPosition);
            return true;
        }
        return false;
    }

    void setPosition(Vector2 newPosition)
    {
        // Clamp
        newPosition.x = Mathf.Clamp(newPosition.x, 0, Screen.width);
        // Keeps the object inside the screen so it cannot be dragged out of reach.
        newPosition.y = Mathf.Clamp(newPosition.y, 0, Screen.height);

        // Move object
        thisRect.position = newPosition;
    }
}

using UnityEngine;

/// <summary>
/// A drop target for SlottableObject; holds at most one connected object at a time.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class Slot : BaseBehaviour
{
    // The screen position of this slot
    public Vector2 ScreenPosition { get { return (Vector2)thisRect.position; } }

    // The object connected to this slot
    public SlottableObject ConnectedSlottable { get; set; }

    // The rect of this slot
    RectTransform thisRect;

    // Called once on script load
    void Awake()
    {
        thisRect = GetComponent<RectTransform>();
        if (thisRect == null) LogError("RectTranform component not found!");
    }
}

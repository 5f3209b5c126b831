using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Swaps the slot image to show which record is in it; lastIndex of -1 means empty.
/// </summary>
public class TrackSlot : BaseBehaviour
{
    [SerializeField]
    private Sprite[] trackSlotSprites;

    [SerializeField]
    private Sprite defaultSprite;

    Image thisImage;
    Slot thisSlot;

    int lastIndex = -1;

    public bool HasTrack { get { return lastIndex != -1; } }
    
    // Called once on script load
    void Awake()
    {
        thisImage = GetComponent<Image>();
        if (thisImage == null) LogError("Image component not found!");
        thisSlot = GetComponent<Slot>();
        if (thisSlot == null) LogError("Slot component not found!");
    }

    // Called every frame while the game is not paused
    void Update()
    {
        // If nothing connected to us, set to default image
        if (thisSlot.ConnectedSlottable == null)
        {
            setImage(-1);
            return;
        }

        // Get track
        Track track = thisSlot.ConnectedSlottable.GetComponent<Track>();
        // A connected object without a Track keeps the previous image.
        if (track == null) return;

        // Set connected track's sprite
        setImage(track.Index);
    }

    void setImage(int index)
    {
        // Skips redundant sprite assignments while the slot content is unchanged.
        if (index == lastIndex) return;
        lastIndex = index;

        // If the index is -1, set to default
        if (index == -1)
        {
            thisImage.sprite = defaultSprite;
            return;
        }

        // Clamp
        index = Mathf.Clamp(index, 0, trackSlotSprites.Length - 1);

        // Set image
        thisImage.sprite = trackSlotSprites[index];
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A guest whose dance level depends on whether the track in their slot matches their wanted song.
/// </summary>
public class Person : BaseBehaviour
{
    public const string DANCE_ANIM_KEY = "DanceIntensity";

    [SerializeField]
    private Animator danceAnimator;

    [SerializeField]
    private SpriteRenderer speechBubble;

    // The name of the track this person wants to dance to
    public string DesiredTrack { get; set; }

    public Sprite SpeechBubble { set { speechBubble.sprite = value; } }

    public Slot TrackSlot { get { return trackSlot; } set { trackSlot = value; } }

    public bool IsHappy { get; private set; }

    // The current track we are dancing to
    Track currentTrack;

    Slot trackSlot;

    int lastIntensity;

    // Called once on script load
    void Awake()
    {
        if (danceAnimator == null) LogError("Dance animator not set!");
        if (speechBubble == null) LogError("Speech bubble not set!");
    }

    // Called every frame while game is not paused
    void Update()
    {
        // If no name has been set return
        if (DesiredTrack == null)
        {
            return;
        }

        // Dance to current music
        if (currentTrack != null)
        {
            // If track is queued and is not playing return
            if (currentTrack.Queued) return;

            if (currentTrack.Playing)
            {
                // Intensity 2 means the wanted track, 1 another track, 0 no music.
                IsHappy = currentTrack.TrackName == DesiredTrack;
                // Track is playing, set dance intensity based on contents of track
                if (IsHappy)
                {
                    // Dance with desired track
                    setDanceIntensity(2);
                }
                else
                {
                    setDanceIntensity(1);
                }
            }
            else
            {
                // Track is not playing, running out of time
                setDanceIntensity(0);

                // Track will remove/destroy itself from slot, set current track to null
                currentTrack = null;
            }
        }
    }

    public void StartDancing()
    {
        // Reset every call, so a guest with no track in the slot counts as unhappy.
        IsHappy = false;

        if (trackSlot == null) return;
        SlottableObject newTrack = trackSlot.ConnectedSlottable;
        if (newTrack == null) return;
        Track track = newTrack.GetComponent<Track>();
        if (track == null) return;

        // Forces the next setDanceIntensity call to push a value to the animator even if it equals
        // the old one.
        lastIntensity = -1;
        currentTrack = track;
    }

    void setDanceIntensity(int intensity)
    {
        if (intensity == lastIntensity) return;

        lastIntensity = intensity;
        danceAnimator.SetInteger(DANCE_ANIM_KEY, intensity);
        // The speech bubble is shown only when the guest is not dancing.
        speechBubble.enabled = intensity == 0;
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Owns one record instance, creates it from a template and returns it to this sleeve every round.
/// </summary>
public class TrackSleeve : BaseBehaviour, IGameEventReceiver {
    [SerializeField]
    private Track trackTemplate;

    [SerializeField]
    private string trackName;

    [SerializeField]
    private AudioClip trackClip;

    [SerializeField]
    private Sprite trackSprite;

    [SerializeField]
    private Transform trackParent;

    /// <summary>
    /// Passed to the track as Index, which TrackSlot uses to choose its slot sprite.
    /// </summary>
    [SerializeField]
    private int trackIndex;

    // Reference manager script attached to scene controller
    GameEvents gameEvents;

    // The track slot (required to instantiate this view's track)
    Slot thisSlot;

    // Tracks connected
    Track connectedTrack;
    
    void IGameEventReceiver.OnGameEvent(GAME_EVENT gameEvent, object args)
    {
        switch (gameEvent)
        {
            case GAME_EVENT.LevelComplete:
                {
                    onLevelComplete();
                    break;
                }
        }
    }

    // Called once on script load
    void Awake()
    {
        // Slot component required for all track slots
        thisSlot = GetComponent<Slot>();
        if (thisSlot == null) LogError("No slot component found!");
        if (trackParent == null) LogError("Track parent not set!");
        if (trackClip == null) LogError("Track clip not set!");
        if (trackSprite == null) LogError("Track sprite not set!");

        ReferenceManager.GetBehaviours(ref gameEvents);
        gameEvents.Subscribe(GAME_EVENT.LevelComplete, this);
    }

    // Called before first frame
    void Start()
    {
        // Without a template no track exists, so a later snapTrackToSleeve would fail on
        // connectedTrack.
        if (trackTemplate != null)
        {
            // Setup tracks
            connectedTrack = Instantiate<Track>(trackTemplate);
            // The false argument keeps the local layout of the template instead of its world
            // position.
            connectedTrack.transform.SetParent(trackParent, false);

            // Assign values
            connectedTrack.TrackName = trackName;
            connectedTrack.Clip = trackClip;
            connectedTrack.Sleeve = this;
            connectedTrack.TrackSprite = trackSprite;
            connectedTrack.Index = trackIndex;

            snapTrackToSleeve();
        }
    }

    void onLevelComplete()
    {
        // Pulls the record back from whichever slot held it when a round ends.
        snapTrackToSleeve();
    }

    void snapTrackToSleeve()
    {
        // Connect track to sleeve
        SlottableObject trackSlottable = connectedTrack.GetComponent<SlottableObject>();
        // Overide all connections
        trackSlottable.Disconnect();
        // Sets world position directly, bypassing the screen clamp in SlottableObject.
        connectedTrack.transform.position = transform.position;
        
        if (trackSlottable == null) return;
        // Assign slot as connected track
        trackSlottable.ConnectedSlot = thisSlot;
        // Assign action to check when removed
        thisSlot.ConnectedSlottable = trackSlottable;
    }
}

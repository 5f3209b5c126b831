using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// A draggable record that previews its clip on hover inside its sleeve and plays scheduled on the
/// DSP clock.
/// </summary>
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(SlottableObject))]
public class Track : BaseBehaviour, IGameEventReceiver, IPointerEnterHandler, IPointerExitHandler {
    public string TrackName { get; set; }

    public AudioClip Clip { set { thisAudio.clip = value; } }

    public TrackSleeve Sleeve { get; set; }

    public int Index { get; set; }

    public Sprite TrackSprite {
        set {
            recordImage.sprite = value;
            highlightImage.sprite = value;
        }
    }

    // Returns true if the audio is playing but not within the scheduled play time
    public bool Queued { get { return thisAudio.isPlaying && !Playing; } }

    // Returns true if the audio is playing
    public bool Playing { get; private set; }

    public float Length
    {
        get
        {
            if (thisAudio == null) return 0f;
            if (thisAudio.clip == null) return 0f;
            return thisAudio.clip.length;
        }
    }

    public const string HIGHLIGHT_ANIM_KEY = "Pulse";
    public const string SELECTED_ANIM_KEY = "Selected";

    [SerializeField]
    private Animator highlight;

    [SerializeField]
    private Image highlightImage;

    [SerializeField]
    private Animator recordAnimator;

    [SerializeField]
    private Image recordImage;

    // Reference manager script attached to scene controller
    GameEvents gameEvents;
    TrackPlayer trackPlayer;

    SlottableObject slottable;

    AudioSource thisAudio;

    bool pointerHovered;
    bool scheduledToPlay;

    // When the track is scheduled to play or was scheduled to play
    float scheduledPlayTime;
    
    bool lastSelected;
    bool paused;
    float lastAudioDsp;

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        pointerHovered = true;
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        pointerHovered = false;
    }

    void IGameEventReceiver.OnGameEvent(GAME_EVENT gameEvent, object args)
    {
        switch (gameEvent)
        {
            case GAME_EVENT.GamePaused:
                {
                    onGamePaused((bool)args);
                    break;
                }
        }
    }

    // Called once on script load
    void Awake()
    {
        ReferenceManager.GetBehaviours(ref trackPlayer, ref gameEvents);

        if (highlight == null) LogError("Highlight not set!");
        if (highlightImage == null) LogError("Highlight image not set!");
        if (recordImage == null) LogError("Record image not set!");
        if (recordAnimator == null) LogError("Record animator not set!");

        slottable = GetComponent<SlottableObject>();

        if (slottable == null)
        {
            LogError("SlottableObject component not found!");
        }
        else
        {
            // Lets the record enter any slot except a sleeve other than its own.
            slottable.CanSlot = checkIfSlotCorrectSleeve;
        }
        thisAudio = GetComponent<AudioSource>();
        if (thisAudio == null) LogError("AudioSource component not found!");

        gameEvents.Subscribe(GAME_EVENT.GamePaused, this);
    }

    // Called every frame, also while the game is paused
    void Update()
    {
        // Detect end of track
        if (!paused && scheduledToPlay == !thisAudio.isPlaying)
        {
            scheduledToPlay = false;
        }

        // Disable slottable component while playing
        slottable.enabled = !scheduledToPlay;

        // Pause track's play scheduler when game is paused
        if (paused && scheduledToPlay)
        {
            // Pushes the scheduled start forward by the DSP time spent paused, for example a pause
            // of 3 seconds moves a start at 100 to 103.
            float dspDelta = (float)AudioSettings.dspTime - lastAudioDsp;
            lastAudioDsp = (float)AudioSettings.dspTime;
            scheduledPlayTime += dspDelta;
            thisAudio.SetScheduledStartTime(scheduledPlayTime);
        }

        updateHighlightAnimation();
        updateRecordSelection();
    }

    public void PlayAt(float dspTime)
    {
        // scheduledPlayTime must be in AudioSettings.dspTime units for the Playing and Queued
        // checks to agree.
        scheduledToPlay = true;
        scheduledPlayTime = dspTime;
        thisAudio.PlayScheduled(dspTime);
    }

    public void Stop()
    {
        scheduledToPlay = false;
        thisAudio.Stop();
    }

    // Updates the colour highlight
    void updateHighlightAnimation()
    {
        // Detect if playing
        bool playing = thisAudio.isPlaying && AudioSettings.dspTime >= scheduledPlayTime;

        if (playing != Playing)
        {
            Playing = playing;
            highlight.SetBool(HIGHLIGHT_ANIM_KEY, playing);
        }
    }

    void updateRecordSelection()
    {
        // Hover preview is suppressed while this or any track is playing.
        if (scheduledToPlay || trackPlayer.PlayingTracks)
        {
            setRecordSelected(false);
            return;
        }

        // Check the connected slot type
        if (slottable.ConnectedSlot == null)
        {
            // If not connected stop audio
            setRecordSelected(true);
            if (thisAudio.isPlaying)
            {
                thisAudio.Stop();
            }

            // Displayed player track (not an editable track)
            recordImage.enabled = true;
            highlightImage.enabled = true;
        }
        else
        {
            // Connected to a track slot
            TrackSleeve connectedSleeve = slottable.ConnectedSlot.GetComponent<TrackSleeve>();
            // We are hovering over this track if we are connected to a track sleeve and the cursor is on top of us
            bool hoveringOver = connectedSleeve != null && pointerHovered;

            // Update selected
            setRecordSelected(hoveringOver);

            // Update enabled according to track slot
            TrackSlot trackSlot = slottable.ConnectedSlot.GetComponent<TrackSlot>();
            if (trackSlot == null)
            {
                // Display (no TrackSlot)
                recordImage.enabled = true;
                highlightImage.enabled = true;
            }
            else
            {
                // Disable (TrackSlot)
                bool hasTrack = trackSlot.HasTrack;
                // Records sitting in a track slot are hidden because TrackSlot shows its own
                // sprite for them.
                recordImage.enabled = !hasTrack;
                highlightImage.enabled = !hasTrack;
            }

            // Detect playing
            if (hoveringOver && !thisAudio.isPlaying)
            {
                thisAudio.Play();
            }
            else if (!hoveringOver && thisAudio.isPlaying)
            {
                thisAudio.Stop();
            }
        }
    }

    // Updates the colour selected
    void setRecordSelected(bool selected)
    {
        // Ignore if it has not changed
        if (selected == lastSelected)
        {
            return;
        }
        lastSelected = selected;

        // Update animator
        recordAnimator.SetBool(SELECTED_ANIM_KEY, selected);
    }

    // Returns true if the given slot is assigned the same track sleeve as this track, otherwise false
    bool checkIfSlotCorrectSleeve(Slot newSlot)
    {
        TrackSleeve connectedSleeve = newSlot.GetComponent<TrackSleeve>();
        if (connectedSleeve == null)
        {
            // Non-sleeve slots accept any track; sleeves accept only their own record.
            return true;
        }
        return connectedSleeve == Sleeve;
    }

    void onGamePaused(bool paused)
    {
        this.paused = paused;

        if (paused)
        {
            thisAudio.Pause();
        }
        else
        {
            thisAudio.UnPause();
        }

        // Restarts the pause timer so the first Update delta measures only time since this event.
        lastAudioDsp = (float)AudioSettings.dspTime;
    }
}

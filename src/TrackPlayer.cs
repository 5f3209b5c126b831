/*
 * Plays the tracks held in filled slots back to back on the audio clock, alongside drum loops from
 * this object's AudioSources. Play collects the tracks, disables the slots and schedules each
 * track after the previous one's length. It then starts coroutines that move a highlight across
 * the track animators and stop playback at the computed end time. At that end it publishes
 * LevelComplete if every added person is happy. Stop, called by the Escape key or at the end,
 * re-enables the slots and publishes TracksPlaying false, and pause events pause and resume the
 * drums.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Used to start/stop playing music and optionally assign a list of people when the track is started
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class TrackPlayer : BaseBehaviour, IGameEventReceiver
{
    public bool PlayingTracks { get { return playingTracks; } }
    public const string HIGHLIGHT_ANIM_KEY = "Selected";
    public const float SCHEDULE_ADVANCE_TIME = 0.2f;

    [SerializeField] Slot[] trackSlotList;
    [SerializeField] Animator[] trackAnimatorList;

    GameEvents gameEvents;
    List<Track> trackList;
    bool playingTracks;
    List<Person> personList;
    AudioSource[] drumAudio;

    #region IGameEventReceiver

    void IGameEventReceiver.OnGameEvent(GAME_EVENT gameEvent, object args)
    {
        switch(gameEvent)
        {
            case GAME_EVENT.GamePaused:
                onGamePaused((bool)args);
                break;
        }
    } 

    #endregion

    void Awake()
    {
        ReferenceManager.GetBehaviours(ref gameEvents);

        if (trackSlotList == null)
        {
            LogError("Track slot list not set!");
        }

        drumAudio = GetComponents<AudioSource>();
        if (drumAudio == null || drumAudio.Length == 0)
        {
            LogError("AudioSource components not found!");
        }

        trackList = new List<Track>();
        personList = new List<Person>();
        // Pause events arrive through the IGameEventReceiver method, and gameEvents must have been
        // found above or this call throws.
        gameEvents.Subscribe(GAME_EVENT.GamePaused, this);
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Stop();
        }
    }

    public void AddPerson(Person newPerson)
    {
        // People take slots in the order they are added, so the third person gets
        // trackSlotList[2]; anyone beyond the slot count is refused and not stored.
        int index = personList.Count;
        if (index >= trackSlotList.Length)
        {
            LogError("Person index is {0} but there are only {1} slots available", index, trackSlotList.Length);
            return;
        }

        newPerson.TrackSlot = trackSlotList[index];
        personList.Add(newPerson);
    }

    public void ClearPeople()
    {
        personList.Clear();
    }

    public void Play()
    {
        // Returning early keeps a second Play from rescheduling audio and starting duplicate
        // coroutines.
        if (playingTracks == true)
            return;

        playingTracks = true;
        updateTrackList();
        setSlotsActive(false);
        float stopTime = playAllTracks();
        gameEvents.Publish(GAME_EVENT.TracksPlaying, true);
        StartCoroutine(_StopAtTime(stopTime));
    }

    public void Stop()
    {
        if (playingTracks == false)
            return;

        playingTracks = false;
        setSlotsActive(true);

        foreach (var audio in drumAudio)
        {
            audio.Stop();
        }

        foreach (var track in trackList)
        {
            track.Stop();
        }

        foreach (var anim in trackAnimatorList)
        {
            anim.SetBool(HIGHLIGHT_ANIM_KEY, false);
        }

        gameEvents.Publish(GAME_EVENT.TracksPlaying, false);
        // Stopping all coroutines also cancels the highlight and stop-time coroutines, so an
        // earlier run's stop cannot fire later.
        StopAllCoroutines();
    }

    void updateTrackList()
    {
        // The list is rebuilt on each Play so its order follows trackSlotList, skipping empty
        // slots and slottables without a Track.
        trackList.Clear();
        foreach (Slot slot in trackSlotList)
        {
            var slottable = slot.ConnectedSlottable;
            
            if (slottable != null)
            {
                Track track = slottable.GetComponent<Track>();
                if (track != null)
                {
                    trackList.Add(track);
                }
            }
        }
    }

    IEnumerator _HighlightTracks(List<float> highlightTimes)
    {
        int nextIndex = -1;
        // The clock starts from dspTime but advances by frame deltaTime, so it only approximates
        // the audio clock.
        float currentTime = (float)AudioSettings.dspTime;
        foreach (float nextTime in highlightTimes)
        {
            while (currentTime < nextTime)
            {
                currentTime += Time.deltaTime;
                yield return null;
            }

            // nextIndex starts at -1, so the clamp makes the first pass clear animator 0 before
            // any highlight is set.
            trackAnimatorList[Mathf.Clamp(nextIndex, 0, trackAnimatorList.Length - 1)].SetBool(HIGHLIGHT_ANIM_KEY, false);
            ++nextIndex;
            // Empty slots are skipped so the highlighted index matches the slot that holds the
            // track now playing.
            while (trackSlotList[Mathf.Clamp(nextIndex, 0, trackAnimatorList.Length)].ConnectedSlottable == null)
            {
                ++nextIndex;
            }

            if (nextIndex < trackAnimatorList.Length)
            {
                trackAnimatorList[Mathf.Clamp(nextIndex, 0, trackAnimatorList.Length)].SetBool(HIGHLIGHT_ANIM_KEY, true);
            }
        }
    }

    IEnumerator _StopAtTime(float dspTime)
    {
        float currentTime = (float)AudioSettings.dspTime;
        while (currentTime < dspTime)
        {
            currentTime += Time.deltaTime;
            yield return null;
        }

        checkForVictory();
        Stop();
    }

    void setSlotsActive(bool active)
    {
        foreach (Slot slot in trackSlotList)
        {
            slot.enabled = active;
        }
    }

    void checkForVictory()
    {
        bool victory = true;
        foreach (Person person in personList)
        {
            // An empty person list leaves victory true, so LevelComplete is still published.
            victory &= person.IsHappy;
        }

        if (victory)
            gameEvents.Publish(GAME_EVENT.LevelComplete, null);
    }

    float playAllTracks()
    {
        List<float> highlightTimes = new List<float>();
        // Starting SCHEDULE_ADVANCE_TIME ahead gives PlayScheduled lead time. For example, dspTime
        // 10.0 starts the drums and the first track at 10.2, and tracks of 2 and 3 seconds give
        // highlights at 10.2 and 12.2 and a returned end time of 15.2.
        float playTime = (float)AudioSettings.dspTime + SCHEDULE_ADVANCE_TIME;
        foreach (var audio in drumAudio)
        {
            audio.PlayScheduled(playTime);
        }
        foreach (Track track in trackList)
        {
            highlightTimes.Add(playTime);
            track.PlayAt(playTime);
            playTime += track.Length;
        }

        foreach (Person person in personList)
        {
            person.StartDancing();
        }

        StartCoroutine(_HighlightTracks(highlightTimes));
        return playTime;
    }

    /// <summary>
    /// Only the drum AudioSources are paused here.
    /// </summary>
    void onGamePaused(bool paused)
    {
        if (paused == true)
        {
            foreach (var audio in drumAudio)
            {
                audio.Pause();
            }
        }
        else
        {
            foreach (var audio in drumAudio)
            {
                audio.UnPause();
            }
        }
    }
}

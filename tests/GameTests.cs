using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Drives the game as the example does: its scenes, its typed commands, the engine stand-in's frames.
// The stand-in keeps static state, so these tests run one after another in this one class.
public class GameTests
{
    static void Run(params string[] lines)
    {
        foreach (string line in lines) Commands.Run(line);
    }

    static GameObject Named(string name)
    {
        return Engine.Objects.First(o => o.name == name);
    }

    static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    static Slot SlotOf(string name)
    {
        return Named(name).GetComponent<Slot>();
    }

    static bool Lit(string slot)
    {
        // GetBool gives false for a key never set, so a slot never highlighted reads as unlit.
        return Named(slot).GetComponent<Animator>().GetBool(TrackPlayer.HIGHLIGHT_ANIM_KEY);
    }

    static string Label(string name)
    {
        return Named(name).GetComponent<Text>().text;
    }

    // The guests in spot order, which is also the order of their track slots.
    static List<Person> StartRound()
    {
        Commands.Start();
        Run("click Play");
        // The guest templates were made outside the scene, so only the three placed guests are
        // found.
        return Engine.Objects.Select(o => o.GetComponent<Person>()).Where(p => p != null).ToList();
    }

    static void DragWanted(IEnumerable<Person> guests)
    {
        // Sleeves are named after songs and slots after their bound slot, so each drag fills that
        // guest's own slot.
        foreach (Person guest in guests) Run("drag " + guest.DesiredTrack + " " + guest.TrackSlot.gameObject.name);
    }

    [Fact]
    public void MainMenuPlayOpensThePlaySceneAndExitEndsTheGame()
    {
        Commands.Start();
        Run("click Play");
        Assert.Equal("PlayScene", Engine.SceneName);

        // Start again to get back to the main menu.
        Commands.Start();
        Run("click Exit");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void RoundSetupPlacesGuestsBindsSlotsAndGivesDifferentSongs()
    {
        List<Person> guests = StartRound();

        Assert.Equal(3, guests.Count);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal("Spot" + (i + 1), guests[i].transform.parent.gameObject.name);
            Assert.Equal(guests[i].transform.parent.position, guests[i].transform.position);
            Assert.Same(SlotOf("Slot" + (i + 1)), guests[i].TrackSlot);
            Assert.Equal("bubble:" + guests[i].DesiredTrack, guests[i].GetComponent<SpriteRenderer>().sprite.name);
        }
        // Three different songs out of four, so exactly one song is wanted by no one.
        Assert.Equal(3, guests.Select(g => g.DesiredTrack).Distinct().Count());
    }

    [Fact]
    public void SleevesHoldTheirRecordsAndHoveringPreviewsTheSong()
    {
        StartRound();
        foreach (string song in Scenes.Songs)
        {
            // Each sleeve carries a Slot holding its record, so SlotOf works on sleeves too.
            Track record = SlotOf(song).ConnectedSlottable.GetComponent<Track>();
            Assert.Equal(song, record.TrackName);
            Assert.Equal(Named(song).transform.position, record.transform.position);
        }

        Track disco = SlotOf("Disco").ConnectedSlottable.GetComponent<Track>();
        // The record lies at the sleeve's place; the frame after the command sends pointer enter
        // there.
        Run("hover Disco");
        Assert.True(disco.GetComponent<AudioSource>().isPlaying);
        Assert.Contains(disco.GetComponents<Animator>(), a => a.GetBool(Track.SELECTED_ANIM_KEY));

        // Without a name the pointer moves off, and the next frame's exit stops the preview.
        Run("hover");
        Assert.False(disco.GetComponent<AudioSource>().isPlaying);
        Assert.DoesNotContain(disco.GetComponents<Animator>(), a => a.GetBool(Track.SELECTED_ANIM_KEY));
    }

    [Fact]
    public void DragPutsARecordIntoAFreeSlotAndBackIntoItsSleeve()
    {
        StartRound();
        SlottableObject disco = SlotOf("Disco").ConnectedSlottable;

        Run("drag Disco Slot1");
        Assert.Same(SlotOf("Slot1"), disco.ConnectedSlot);
        Assert.Same(disco, SlotOf("Slot1").ConnectedSlottable);
        Assert.Null(SlotOf("Disco").ConnectedSlottable);
        // Index 0 of the slot's trackSlotSprites.
        Assert.Equal("slot:Disco", Named("Slot1").GetComponent<Image>().sprite.name);

        Run("drag Slot1 Disco");
        Assert.Same(disco, SlotOf("Disco").ConnectedSlottable);
        Assert.Null(SlotOf("Slot1").ConnectedSlottable);
    }

    [Fact]
    public void DropsAreRefusedOnAnotherSleeveAnOccupiedSlotAndDuringPlay()
    {
        StartRound();
        SlottableObject disco = SlotOf("Disco").ConnectedSlottable;
        SlottableObject funk = SlotOf("Funk").ConnectedSlottable;
        SlottableObject jazz = SlotOf("Jazz").ConnectedSlottable;

        // Funk's sleeve is empty once its record lies in Slot1, and still refuses Disco.
        Run("drag Funk Slot1", "drag Disco Funk");
        // The refused record stays connected to no slot.
        Assert.Null(disco.ConnectedSlot);
        Assert.Null(SlotOf("Funk").ConnectedSlottable);

        // Slot1 already holds Funk, so Jazz is refused.
        Run("drag Jazz Slot1");
        Assert.Same(funk, SlotOf("Slot1").ConnectedSlottable);
        Assert.Null(jazz.ConnectedSlot);

        // Once Play is clicked, even a free slot refuses a drop.
        Run("click Play", "drag Rock Slot2");
        Assert.Null(SlotOf("Slot2").ConnectedSlottable);
    }

    [Fact]
    public void AWonRoundGivesNewSongsReturnsTheRecordsAndAddsTime()
    {
        List<Person> guests = StartRound();
        DragWanted(guests);
        // Cleared here, so that only a new round can show a bubble again.
        foreach (Person guest in guests) guest.GetComponent<SpriteRenderer>().sprite = null;

        // Three 3-second records from 0.2 seconds after the click end at 9.2 seconds, inside the
        // wait.
        Run("click Play", "wait 10");

        foreach (Person guest in guests)
        {
            Assert.Equal("bubble:" + guest.DesiredTrack, guest.GetComponent<SpriteRenderer>().sprite.name);
        }
        foreach (string song in Scenes.Songs)
        {
            // A won round puts every record back into its own sleeve.
            Assert.Equal(song, SlotOf(song).ConnectedSlottable.GetComponent<Track>().TrackName);
        }
        // 10.125 seconds have passed since the start: ten ticks down, ten seconds won.
        Assert.Equal("01:30", Label("TimerLabel"));
    }

    [Fact]
    public void ARoundIsNotWonWithAWrongRecordOrWhenEscapeStopsThePlay()
    {
        List<Person> guests = StartRound();
        string unwanted = Scenes.Songs.Except(guests.Select(g => g.DesiredTrack)).Single();
        DragWanted(new[] { guests[0], guests[2] });
        // At 4 seconds the play is in its second record, 3.2 to 6.2 seconds after the click: the
        // unwanted one in Slot2.
        Run("drag " + unwanted + " Slot2", "click Play", "wait 4");
        Assert.Equal(1, guests[1].GetComponent<Animator>().GetInteger(Person.DANCE_ANIM_KEY));
        Run("wait 6");
        // The records staying in their slots shows the round was not won.
        Assert.False(Find<TrackPlayer>().PlayingTracks);
        Assert.NotNull(SlotOf("Slot1").ConnectedSlottable);

        guests = StartRound();
        DragWanted(guests);
        // Escape a second into the play stops the tracks instead of opening the pause window.
        Run("click Play", "wait 1", "key Escape");
        Assert.False(Find<TrackPlayer>().PlayingTracks);
        Assert.False(Named("PauseWindow").activeSelf);
        Run("wait 10");
        Assert.NotNull(SlotOf("Slot1").ConnectedSlottable);
    }

    [Fact]
    public void RecordsAndDrumsPlayOneAfterAnotherFromTheScheduledStart()
    {
        StartRound();
        Run("drag Disco Slot1", "drag Funk Slot2", "drag Jazz Slot3");
        Track[] records = new[] { "Slot1", "Slot2", "Slot3" }.Select(s => SlotOf(s).ConnectedSlottable.GetComponent<Track>()).ToArray();
        AudioSource drums = Find<TrackPlayer>().GetComponent<AudioSource>();

        // Clicked at dspTime d: the play starts at d + 0.2 and each record lasts 3 seconds.
        Run("click Play", "wait 0.125");
        // The click runs one frame and the wait four more, so dspTime is d + 0.15625, before d +
        // 0.2.
        Assert.True(records[0].Queued);
        Assert.Contains("scheduled", drums.Shows());
        // Two more frames give d + 0.21875, past the start.
        Run("wait 0.0625");
        Assert.True(records[0].Playing);
        Assert.True(records[1].Queued);
        Assert.Contains("playing", drums.Shows());
        // d + 3.21875: the first record ended at d + 3.2, when the second began.
        Run("wait 3");
        Assert.False(records[0].Playing);
        Assert.True(records[1].Playing);
        // d + 6.21875, past the third record's start at d + 6.2.
        Run("wait 3");
        Assert.True(records[2].Playing);
        // 92 frames give d + 9.09375, before the end at d + 9.2; the next four give d + 9.21875,
        // past it.
        Run("wait 2.875");
        Assert.True(Find<TrackPlayer>().PlayingTracks);
        Run("wait 0.125");
        Assert.False(Find<TrackPlayer>().PlayingTracks);
        // The drums loop, so isPlaying is false only once they are stopped or paused.
        Assert.False(drums.isPlaying);
    }

    [Fact]
    public void TheSlotOfThePlayingRecordIsLitWhenEarlierSlotsAreEmpty()
    {
        StartRound();
        // After the click frame and eight more, dspTime is d + 0.28125, and the first record, in
        // Slot2, plays while Slot1 stays empty.
        Run("drag Disco Slot2", "drag Funk Slot3", "click Play", "wait 0.25");
        Assert.True(Lit("Slot2"));
        Assert.False(Lit("Slot3"));
        // At d + 3.28125 the record in Slot3 plays: the light follows the slot of the playing
        // record, not its place in the play order.
        Run("wait 3");
        Assert.False(Lit("Slot2"));
        Assert.True(Lit("Slot3"));
    }

    [Fact]
    public void AddPersonRefusesAPersonBeyondTheSlots()
    {
        StartRound();
        // A fourth guest for three slots.
        Person extra = Find<PeopleFactory>().CreatePerson("Ann");
        Find<TrackPlayer>().AddPerson(extra);
        Assert.Null(extra.TrackSlot);
    }

    [Fact]
    public void CountdownEndsInTheLoseScreenWhoseMenuGoesBack()
    {
        StartRound();
        Assert.Equal("01:30", Label("TimerLabel"));
        // 2880 frames, enough to run the countdown from 01:30 to its end.
        Run("wait 90");
        Assert.True(Named("LoseScreen").activeSelf);
        Assert.EndsWith("You lasted 90 seconds", Label("LoseLabel"));
        // The pause window is hidden, so Find reaches the lose screen's Menu button.
        Run("click Menu");
        Assert.Equal("MainMenu", Engine.SceneName);
    }

    [Fact]
    public void TimerLabelPadsMinutesAndSeconds()
    {
        Scenes.Register();
        // Loaded directly, so no frame has run and the changed startingTime is in place before the
        // TimerManager first ticks.
        Engine.Load("PlayScene");
        Scenes.Set(Find<TimerManager>(), "startingTime", 125);
        // 0.03 seconds round up to one frame; 125 seconds read as 02:05.
        Run("wait 0.03");
        Assert.Equal("02:05", Label("TimerLabel"));
    }

    [Fact]
    public void EscapePausesAndResumeUndoesIt()
    {
        StartRound();
        Run("key Escape");
        Assert.True(Named("PauseWindow").activeSelf);
        Assert.Equal(0f, Time.timeScale);
        // With timeScale 0 each frame's deltaTime is zero and the scaled clock stands still, so
        // the label stays at 01:30.
        Run("wait 2");
        Assert.Equal("01:30", Label("TimerLabel"));

        Run("click Resume", "wait 2");
        Assert.False(Named("PauseWindow").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // Two unpaused seconds take it to 01:28.
        Assert.Equal("01:28", Label("TimerLabel"));

        // The lose screen is hidden here, so Menu is the pause window's button.
        Run("key Escape", "click Menu");
        Assert.Equal("MainMenu", Engine.SceneName);
    }

    [Fact]
    public void TutorialNextStepsThroughTheFramesAndHidesIt()
    {
        StartRound();
        Assert.True(Named("Frame1").activeSelf);
        Run("click Next");
        Assert.False(Named("Frame1").activeSelf);
        Assert.True(Named("Frame2").activeSelf);
        // Clicking past the last of the three frames hides the whole tutorial.
        Run("click Next", "click Next");
        Assert.False(Named("Tutorial").activeSelf);
    }

    [Fact]
    public void GuestFactoryMakesGuestsByNameOrAtRandom()
    {
        StartRound();
        PeopleFactory factory = Find<PeopleFactory>();
        Assert.Equal("Ben", factory.CreatePerson("Ben").gameObject.name);
        Assert.Null(factory.CreatePerson("Zed"));
        Assert.Equal("Ben", factory.Find("Ben").name);

        var people = new List<Person>();
        // Six asked from four guests: all four names appear.
        factory.CreateRandomPeople(6, people);
        Assert.Equal(4, people.Select(p => p.gameObject.name).Distinct().Count());
        people.Clear();
        factory.CreateRandomPeople(2, people);
        // Two asked give two different guests.
        Assert.Equal(2, people.Select(p => p.gameObject.name).Distinct().Count());

        // With no guests to choose from, the factory gives null.
        Scenes.Set(factory, "personList", new PersonData[0]);
        Assert.Null(factory.CreateRandomPerson());
    }

    class Receiver : IGameEventReceiver
    {
        public int Calls;

        public void OnGameEvent(GAME_EVENT gameEvent, object args) { Calls++; }
    }

    [Fact]
    public void EventHubSubscribesOncePerReceiverAndUnsubscribes()
    {
        StartRound();
        GameEvents events = Find<GameEvents>();
        var receiver = new Receiver();
        Assert.True(events.Subscribe(GAME_EVENT.GameLost, receiver));
        // The same receiver on the same event is refused, so the publish below counts once.
        Assert.False(events.Subscribe(GAME_EVENT.GameLost, receiver));
        events.Subscribe(GAME_EVENT.GameStarted, receiver);
        events.Publish(GAME_EVENT.GameLost);
        Assert.Equal(1, receiver.Calls);

        // UnSubscribeAll clears every event, so a later UnSubscribe finds nothing and returns
        // false.
        Assert.True(events.UnSubscribeAll(receiver));
        events.Publish(GAME_EVENT.GameLost);
        events.Publish(GAME_EVENT.GameStarted);
        Assert.Equal(1, receiver.Calls);
        Assert.False(events.UnSubscribe(GAME_EVENT.GameLost, receiver));
    }
}

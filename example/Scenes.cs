/*
 * Registers a builder for each of the two scenes and, for PlayScene, creates every object, wires
 * components together and fills serialized fields through reflection. Creation order is the order
 * of Engine.Objects, which decides the order behaviours tick in, which object FindObjectOfType
 * returns and which of two overlapping objects a drag picks. Objects built with inScene false are
 * templates: the guests and records stay out of the scene until copied. Children of an inactive
 * parent, such as the pause window's buttons, stay hidden until it is shown.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scenes "MainMenu" and "PlayScene" in code, with the serialized fields set as the
/// engine's scene files would hold them. Art is named blank sprites; clips are silent.
/// </summary>
public static class Scenes
{
    public static readonly string[] Songs = { "Disco", "Funk", "Jazz", "Rock" };

    public static void Register()
    {
        Engine.Register("MainMenu", () =>
        {
            MainMenu menu = Make("MainMenu", 400, 500).AddComponent<MainMenu>();
            Button("Play", 400, 350, menu.OnPlay);
            Button("Exit", 400, 250, menu.OnExit);
        });
        Engine.Register("PlayScene", BuildPlayScene);
    }

    static void BuildPlayScene()
    {
        Make("GameEvents", 20, 580).AddComponent<GameEvents>();

        string[] guests = { "Ann", "Ben", "Cat", "Dan" };
        // Each guest template carries a Person with its dance Animator and speech-bubble
        // SpriteRenderer already set.
        PersonData[] people = guests.Select(name =>
        {
            GameObject prefab = Make(name, 0, 0, null, false);
            Person person = prefab.AddComponent<Person>();
            Set(person, "danceAnimator", prefab.AddComponent<Animator>());
            Set(person, "speechBubble", prefab.AddComponent<SpriteRenderer>());
            return new PersonData { name = name, personPrefab = person };
        }).ToArray();
        Set(Make("PeopleFactory", 60, 580).AddComponent<PeopleFactory>(), "personList", people);

        // Spots sit at x 200, 400 and 600, the same x as the slots below them.
        Transform[] spots = Enumerable.Range(1, 3).Select(i => Make("Spot" + i, 200 * i, 450).transform).ToArray();
        LevelManager level = Make("LevelManager", 100, 580).AddComponent<LevelManager>();
        Set(level, "personSlotList", spots);
        Set(level, "trackNames", Songs);
        // Bubble sprites follow the order of Songs, so index i of trackNames and of
        // trackSpeechBubbles name the same song.
        Set(level, "trackSpeechBubbles", Songs.Select(song => new Sprite("bubble:" + song)).ToArray());

        // Before TrackPlayer, so that Escape while tracks play only stops them.
        GameObject pauseWindow = Make("PauseWindow", 700, 500);
        pauseWindow.SetActive(false);
        ExitOnEsc exitOnEsc = Make("ExitOnEsc", 140, 580).AddComponent<ExitOnEsc>();
        Set(exitOnEsc, "exitWindow", pauseWindow);
        Button("Resume", 700, 470, exitOnEsc.OnResume, pauseWindow);
        Button("Menu", 700, 440, exitOnEsc.OnExitToMenu, pauseWindow);

        // The drums are the first AudioSource here, so GetComponent<AudioSource> on the
        // TrackPlayer returns them; their one-second clip loops.
        GameObject playerObject = Make("TrackPlayer", 180, 580);
        AudioSource drums = playerObject.AddComponent<AudioSource>();
        drums.clip = new AudioClip("Drums", 1);
        drums.loop = true;
        // Each slot's Animator goes to trackAnimatorList at the same index as its Slot in
        // trackSlotList.
        Slot[] slots = Enumerable.Range(1, 3).Select(i =>
        {
            GameObject slot = Make("Slot" + i, 200 * i, 300);
            TrackSlot trackSlot = slot.AddComponent<TrackSlot>();
            Set(trackSlot, "trackSlotSprites", Songs.Select(song => new Sprite("slot:" + song)).ToArray());
            Set(trackSlot, "defaultSprite", new Sprite("slot:empty"));
            slot.AddComponent<Image>().sprite = new Sprite("slot:empty");
            slot.AddComponent<Collider2D>();
            slot.AddComponent<Animator>();
            return slot.AddComponent<Slot>();
        }).ToArray();
        TrackPlayer player = playerObject.AddComponent<TrackPlayer>();
        Set(player, "trackSlotList", slots);
        Set(player, "trackAnimatorList", slots.Select(slot => slot.GetComponent<Animator>()).ToArray());
        Button("Play", 700, 300, player.Play);

        GameObject records = Make("Records", 0, 0);
        for (int i = 0; i < Songs.Length; i++)
        {
            GameObject template = Make(Songs[i] + "Record", 0, 0, null, false);
            Track track = template.AddComponent<Track>();
            template.AddComponent<SlottableObject>();
            template.AddComponent<AudioSource>();
            // Each field names a different one of two Animators and two Images; Instantiate points
            // every copied field at the copy's matching component, and GetComponent<Animator> on a
            // record returns the highlight.
            Set(track, "highlight", template.AddComponent<Animator>());
            Set(track, "highlightImage", template.AddComponent<Image>());
            Set(track, "recordAnimator", template.AddComponent<Animator>());
            Set(track, "recordImage", template.AddComponent<Image>());

            // Sleeves are named after their songs, which drags use; at x 160, 320, 480 and 640
            // their 80-wide boxes don't touch.
            GameObject sleeve = Make(Songs[i], 160 * (i + 1), 100);
            sleeve.AddComponent<Image>().sprite = new Sprite("sleeve:" + Songs[i]);
            sleeve.AddComponent<Collider2D>();
            sleeve.AddComponent<Slot>();
            TrackSleeve trackSleeve = sleeve.AddComponent<TrackSleeve>();
            Set(trackSleeve, "trackTemplate", track);
            Set(trackSleeve, "trackName", Songs[i]);
            Set(trackSleeve, "trackClip", new AudioClip(Songs[i], 3));
            Set(trackSleeve, "trackSprite", new Sprite("record:" + Songs[i]));
            Set(trackSleeve, "trackParent", records.transform);
            // The index into Songs, the order of trackSlotSprites too.
            Set(trackSleeve, "trackIndex", i);
        }

        GameObject timer = Make("Timer", 700, 580);
        GameObject loseScreen = Make("LoseScreen", 400, 200);
        loseScreen.SetActive(false);
        TimerManager timerManager = timer.AddComponent<TimerManager>();
        // LoseLabel and the lose screen's Menu button stay hidden until the lose screen is shown.
        Set(timerManager, "timerLabel", Make("TimerLabel", 700, 560, timer).AddComponent<Text>());
        Set(timerManager, "loseScreen", loseScreen);
        Set(timerManager, "loseLabel", Make("LoseLabel", 400, 230, loseScreen).AddComponent<Text>());
        Button("Menu", 400, 170, timerManager.OnExitToMenu, loseScreen);

        GameObject tutorialObject = Make("Tutorial", 100, 200);
        GameObject[] frames = Enumerable.Range(1, 3).Select(i =>
        {
            GameObject frame = Make("Frame" + i, 100, 200 + 20 * i, tutorialObject);
            frame.AddComponent<Image>().sprite = new Sprite("tutorial:" + i);
            frame.SetActive(i == 1);
            return frame;
        }).ToArray();
        Tutorial tutorial = tutorialObject.AddComponent<Tutorial>();
        Set(tutorial, "frames", frames);
        Button("Next", 100, 180, tutorial.OnNext, tutorialObject);
    }

    // Every object is a UI object of 80 by 80 at its own place on the 800 by 600 screen.
    static GameObject Make(string name, float x, float y, GameObject parent = null, bool inScene = true)
    {
        GameObject o = new GameObject(name, inScene);
        ((RectTransform)o.transform).sizeDelta = new Vector2(80, 80);
        o.transform.position = new Vector2(x, y);
        // Position first, then parenting with the world place kept: Frame1 at (100, 220) under
        // Tutorial at (100, 200) gets local (0, 20).
        if (parent != null) o.transform.SetParent(parent.transform, true);
        return o;
    }

    static void Button(string name, float x, float y, System.Action onClick, GameObject parent = null)
    {
        Make(name, x, y, parent).AddComponent<Button>().onClick = onClick;
    }

    // Sets a serialized field, as the engine does when it loads a scene.
    public static void Set(object target, string field, object value)
    {
        // An unknown name gives a null FieldInfo and a NullReferenceException; a value of the
        // wrong type throws ArgumentException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}

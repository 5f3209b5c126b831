/*
 * Fills the person slots with distinct random people and hands each to the track player. After
 * that it deals every person a desired track and its matching speech bubble, once at start and
 * again on each LevelComplete event. Awake fetches shared references and subscribes, Start builds
 * and places the people, and nextLevel does the dealing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelManager : BaseBehaviour, IGameEventReceiver
{
    [SerializeField]
    private Transform[] personSlotList;

    [SerializeField]
    private string[] trackNames;

    [SerializeField]
    private Sprite[] trackSpeechBubbles;

    PeopleFactory peopleFactory;
    GameEvents gameEvents;
    TrackPlayer trackPlayer;

    List<Person> personList;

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
        ReferenceManager.GetBehaviours(ref peopleFactory, ref gameEvents, ref trackPlayer);

        personList = new List<Person>();

        gameEvents.Subscribe(GAME_EVENT.LevelComplete, this);
        // Time.timeScale persists across scene loads and the pause window sets it to 0, so it is
        // reset here.
        Time.timeScale = 1f;
    }

    // Called before first frame
    void Start()
    {
        peopleFactory.CreateRandomPeople(personSlotList.Length, personList);

        int index = 0;
        foreach (Person person in personList)
        {
            // Passing false keeps the person's local layout, and the next line centres it on its
            // slot.
            person.transform.SetParent(personSlotList[index], false);
            person.transform.localPosition = Vector2.zero;
            trackPlayer.AddPerson(person);
            index++;
        }

        nextLevel();
    }

    // Called when track player completes all tracks
    void onLevelComplete()
    {
        // Assign random track data to people
        nextLevel();
    }

    void nextLevel()
    {
        Log("New level");

        // Clone name list
        List<string> trackNameList = new List<string>();
        foreach (string trackName in trackNames)
        {
            trackNameList.Add(trackName);
        }

        List<Sprite> trackSpeechBubbleList = new List<Sprite>();
        foreach (Sprite trackSpeechBubble in trackSpeechBubbles)
        {
            trackSpeechBubbleList.Add(trackSpeechBubble);
        }

        // For each person
        for (int i = 0; i < personList.Count; i++)
        {
            Person person = personList[i];

            // Names are dealt without replacement, and the same index picks from both lists so
            // each name stays paired with its bubble. For example, with names A, B and C a pick of
            // 1 gives B and leaves A and C for the next person.
            int nameIndex = Random.Range(0, trackNameList.Count);

            // Assign a random name from the list
            person.DesiredTrack = trackNameList[nameIndex];

            person.SpeechBubble = trackSpeechBubbleList[nameIndex];

            // Remove the name from the list
            trackNameList.RemoveAt(nameIndex);
            trackSpeechBubbleList.RemoveAt(nameIndex);
        }
    }
}

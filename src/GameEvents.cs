/*
 * Keeps a list of receivers for each GAME_EVENT value, and Publish calls OnGameEvent with the
 * event and an optional argument on each receiver subscribed to that event. The table is built
 * lazily, and every public method builds it first, so another object can subscribe from its own
 * Awake whichever Awake runs first.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameEvents : MonoBehaviour
{
    // Receivers for each game event
    Dictionary<GAME_EVENT, List<IGameEventReceiver>> gameEventTable;
    
    void Awake()
    {
        InitialiseReceiverTable();
    }

    // Notify receiver of the gameEvent
    public bool Subscribe(GAME_EVENT gameEvent, IGameEventReceiver receiver)
    {
        InitialiseReceiverTable();
        var receiversForEvent = gameEventTable[gameEvent];
        // A receiver already in the list is not added again, so it is notified once per publish,
        // and false reports the duplicate.
        if (receiversForEvent.Contains(receiver))
        {
            return false;
        }
        receiversForEvent.Add(receiver);
        return true;
    }

    // Remove receiver of the gameEvent
    public bool UnSubscribe(GAME_EVENT gameEvent, IGameEventReceiver receiver)
    {
        InitialiseReceiverTable();
        var receiversForEvent = gameEventTable[gameEvent];
        return receiversForEvent.Remove(receiver);
    }

    public bool UnSubscribeAll(IGameEventReceiver receiver)
    {
        InitialiseReceiverTable();
        bool removedAny = false;
        foreach (var key in gameEventTable.Keys)
        {
            if (UnSubscribe(key, receiver))
            {
                removedAny = true;
            }
        }
        return removedAny;
    }

    // Notify all receivers
    public void Publish(GAME_EVENT gameEvent, object args = null)
    {
        InitialiseReceiverTable();
        var receiversForEvent = gameEventTable[gameEvent];
        // Receivers are called in the order they subscribed.
        foreach (var receiver in receiversForEvent)
        {
            receiver.OnGameEvent(gameEvent, args);
        }
    }

    void InitialiseReceiverTable()
    {
        if (gameEventTable != null)
        {
            return;
        }

        gameEventTable = new Dictionary<GAME_EVENT, List<IGameEventReceiver>>();
        // Every enum value gets an empty list, so indexing the table by any GAME_EVENT finds a
        // key.
        var enumValues = System.Enum.GetValues(typeof(GAME_EVENT)) as GAME_EVENT[];
        foreach (var value in enumValues)
        {
            gameEventTable.Add(value, new List<IGameEventReceiver>());
        }
    }
}

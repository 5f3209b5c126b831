using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pairs a lookup name with the prefab that CreatePerson instantiates for it.
/// </summary>
[System.Serializable]
public class PersonData
{
    // The name associated with the person prefab
    public string name;

    // The person prefab
    public Person personPrefab;
}

/// <summary>
/// Builds guest instances from the serialized prefab list; each call instantiates new objects and
/// the caller takes ownership of them.
/// </summary>
public class PeopleFactory : BaseBehaviour
{
    // List of people that can be bought
    [SerializeField]
    private PersonData[] personList;

    // Called once on script load
    void Awake()
    {
        if (personList == null) LogError("Person list not set!");
    }

    // Adds up to the given amount of distinct random people to the given list
    public void CreateRandomPeople(int amount, List<Person> newPersonList)
    {
        // Copy the person data list
        List<PersonData> randomPersonPrefabs = new List<PersonData>();
        // Works on a copy so removing picked entries never shrinks the serialized list.
        foreach (PersonData person in personList)
        {
            randomPersonPrefabs.Add(person);
        }

        // Keep choosing a person at random until we have one per N people slot
        for (; amount > 0 && randomPersonPrefabs.Count > 0; amount--)
        {
            // Select person prefab at random
            int index = Random.Range(0, randomPersonPrefabs.Count);
            // Picking without replacement means the result has min(amount, personList.Length)
            // entries, e.g. 5 slots with 3 prefabs gives 3 people and no repeats.
            Person newPerson = Instantiate<Person>(randomPersonPrefabs[index].personPrefab);

            // Add new person to given list
            newPersonList.Add(newPerson);

            // Remove prefab from list s.t. it will not be repeated
            randomPersonPrefabs.RemoveAt(index);
        }
    }

    // Creates a random person prefab
    public Person CreateRandomPerson()
    {
        // An empty list yields null instead of Random.Range(0, 0) indexing past the end.
        if (personList.Length == 0) return null;

        // Select a person prefab at random
        return Instantiate<Person>(personList[Random.Range(0, personList.Length)].personPrefab);
    }

    // Creates a person prefab from a person with the given name
    public Person CreatePerson(string name)
    {
        PersonData data = Find(name);

        if (data == null)
        {
            return null;
        }

        return Instantiate<Person>(data.personPrefab);
    }

    // Returns the person data assocated with the given name, if found
    public PersonData Find(string name)
    {
        foreach (PersonData data in personList)
        {
            // First match wins, so duplicate names hide the later entries.
            if (data.name == name)
            {
                return data;
            }
        }

        return null;
    }
}

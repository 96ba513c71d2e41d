/*
 * Stores groups of GameObjects on a component, each under a string key and held in an ObjectList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class ObjectList
{
    /// <summary>
    /// Initialized inline so a new ObjectList starts with an empty, non-null list.
    /// </summary>
    public List<GameObject> CurrentList = new List<GameObject>();
}

public class ChildGameObjects : MonoBehaviour
{
    [Serializable]
    public class ChildGameObjectDict : SerializableMap<string, ObjectList> { }

    public ChildGameObjectDict ChildGroups = new ChildGameObjectDict();
}

/*
 * Groups three Transform arrays, serializable for editing in Unity's inspector.
 */
using UnityEngine;
using System;

[Serializable]
public class SpawnPos{

    public Transform[] Closed;
    public Transform[] Locked;
    public Transform[] Handed;
}

/*
 * A serializable named group of audio clips that can be edited in the Unity inspector.
 */
using UnityEngine;

[System.Serializable]
public struct SoundList
{
    public string name;
    public AudioClip[] Sounds;
}

/*
 * Plays a looping menu track from Resources on Start. AudioManager.Instance must already exist.
 */
using UnityEngine;

public class StartMusic : MonoBehaviour
{
    void Start()
    {
        AudioManager.Instance.PlayMusic(
            Resources.Load<AudioClip>("Audio/Music/ocean menu#1"),
            loop: true,
            bpm: -1f);
    }
}

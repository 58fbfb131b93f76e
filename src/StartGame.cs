/*
 * Loads the scene named SampleScene, replacing the current scene, whenever StartGameButton is
 * called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartGame : MonoBehaviour
{
    [SerializeField] private FishingRodTwitch[] fishingRodTwitchs;
    [SerializeField] private GameManager gameManager;

    public async void StartGameButton()
    {
        SceneManager.LoadScene("SampleScene");
    }
}

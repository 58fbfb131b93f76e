/*
 * Toggles the settings object on each SettingsButton call. It is hidden in Start, and status
 * tracks whether it is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingButton : MonoBehaviour
{
    [SerializeField] private GameObject settings;
    private bool status = false;

    private void Start()
    {
        status = false;
        settings.SetActive(false);
    }

    public void SettingsButton()
    {
        if (status)
        {
            settings.SetActive(false);
            status = false;
        }
        else
        {
            settings.SetActive(true);
            status = true;
        }
    }
}

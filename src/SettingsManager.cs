/*
 * Acts as the settings hub: SettingsManager registers itself with the GlobalServices locator on
 * Awake and keeps one multicast Action per PlayerPrefs key. SetPref writes an int and then fires
 * that key's listeners. OpenSettingsMenu is a thin UI hook that reaches the manager through the
 * locator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OpenSettingsMenu : MonoBehaviour
{
    public void OpenSettings()
    {
        GlobalServices.instance.Get<SettingsManager>().OpenSettingsMenu();
    }
}

public class SettingsManager : MonoBehaviour, IService
{
    [SerializeField]
    SettingsMenu settings;

    public static SettingsManager instance { get; private set; }

    public Dictionary<string, Action> playerPrefsListeners = new Dictionary<string, Action>();

    public void Awake()
    {
        // The service is stored under its type name, so GlobalServices.instance must already exist
        // here; a second SettingsManager only logs an error.
        GlobalServices.instance.Add(this);
    }

    public void AddPrefsListener(string key, Action value)
    {
        if (playerPrefsListeners.ContainsKey(key))
            playerPrefsListeners[key] += value;
        else
            playerPrefsListeners.Add(key, value);
    }

    public void RemovePrefsListener(string key, Action value)
    {
        // Unknown keys are ignored, and removing the last handler leaves the key mapped to null,
        // which the null check in SetPref tolerates.
        if (playerPrefsListeners.ContainsKey(key))
            playerPrefsListeners[key] -= value;
    }

    public void SetPref(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        if (playerPrefsListeners.TryGetValue(key, out Action listeners))
            listeners?.Invoke();
    }

    public void OpenSettingsMenu()
    {
        settings.Open();
    }

    public void CloseSettingsMenu()
    {
        settings.Close();
    }
}

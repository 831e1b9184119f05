/*
 * Drives the settings panel. Open shows it and copies the current AudioManager volumes and
 * Screen.fullScreen into the controls. Each Set method is a UI callback that either forwards to
 * the AudioManager service or writes a PlayerPrefs int, 1 for on and 0 for off. The facecam flag
 * is mirrored in a static property so other code can read it without a reference to the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    [Header("Game UI")]
    [SerializeField]
    ToggleButton facecamAreaToggle;

    [Header("Audio UI")]
    [SerializeField]
    ToggleButton audioToggle;
    [SerializeField]
    Slider globalVolumeSlider;
    [SerializeField]
    Slider musicVolumeSlider;
    [SerializeField]
    Slider soundVolumeSlider;

    [Header("Display UI")]
    [SerializeField]
    Toggle fullscreenToggle;

    public static bool facecamAreaOn { get; private set; }

    void Awake()
    {
        // This is read once per Awake, and an absent key counts as off.
        facecamAreaOn = PlayerPrefs.GetInt("FacecamArea", 0) != 0;
    }

    public void Open()
    {
        gameObject.SetActive(true);

        // SetValueWithoutNotify fills in the sliders without invoking their change listeners.
        globalVolumeSlider.SetValueWithoutNotify(AudioManager.globalVolume);
        musicVolumeSlider.SetValueWithoutNotify(AudioManager.baseMusicVolume);
        soundVolumeSlider.SetValueWithoutNotify(AudioManager.baseSoundVolume);

        // Assigning isOn does notify, so listeners on this toggle run if the value differs.
        fullscreenToggle.isOn = Screen.fullScreen;
    }

    public void SetFacecamArea(bool newValue)
    {
        facecamAreaOn = newValue;
        PlayerPrefs.SetInt("FacecamArea", newValue ? 1 : 0);
    }

    public void SetGlobalAudioOn(bool isAudioOn)
    {
        GlobalServices.instance.Get<AudioManager>().SetGlobalAudioOn(isAudioOn);
    }

    public void SetGlobalVolume(float newValue)
    {
        GlobalServices.instance.Get<AudioManager>().SetGlobalVolume(newValue);
    }

    public void SetMusicVolume(float newValue)
    {
        GlobalServices.instance.Get<AudioManager>().SetMusicVolume(newValue);
    }

    public void SetSoundVolume(float newValue)
    {
        GlobalServices.instance.Get<AudioManager>().SetSoundVolume(newValue);
    }

    public void SetFullscreen(bool newValue)
    {
        PlayerPrefs.SetInt("Fullscreen", newValue ? 1 : 0);
        Screen.fullScreen = newValue;
    }

    private void Update()
    {
        // Escape closes the panel only while it is active, since Update does not run on an
        // inactive object.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}

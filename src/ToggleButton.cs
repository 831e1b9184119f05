/*
 * A clickable on/off control whose state lives in PlayerPrefs under propertyName rather than in a
 * field. Clicks go through Toggle and SetValue, which store 1 or 0 through
 * SettingsManager.SetPref. That call fires the key's listeners, including this button's
 * UpdateDisplay, so every ToggleButton bound to the same key refreshes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    TextMeshProUGUI msgText;
    [SerializeField]
    Image bgImg;
    [SerializeField]
    string propertyName = null;

    [SerializeField]
    bool setSprite = false;
    [SerializeField]
    Sprite onSprite = null, offSprite = null;
    [SerializeField]
    bool setMsg = false;
    [SerializeField]
    string onMsg = null, offMsg = null;
    [SerializeField]
    bool setColor = false;
    [SerializeField]
    Color onColor, offColor;

    /// <summary>
    /// Any positive stored int counts as on, and a missing key reads as 1, so the toggle shows on
    /// until a value is first saved.
    /// </summary>
    public bool isOn => PlayerPrefs.GetInt(propertyName, 1) > 0;

    public void Start()
    {
        UpdateDisplay();
        // The SettingsManager must be registered by Start; OnDestroy removes this same delegate
        // again.
        GlobalServices.instance.Get<SettingsManager>().AddPrefsListener(propertyName, UpdateDisplay);
    }

    private void OnDestroy()
    {
        GlobalServices.instance.Get<SettingsManager>().RemovePrefsListener(propertyName, UpdateDisplay);
    }

    public UnityEvent<bool> OnValueChanged;

    public void OnPointerClick(PointerEventData eventData)
    {
        Toggle();
    }

    /// <summary>
    /// This skips OnValueChanged but still goes through SetPref, so the prefs listeners for the key
    /// still run.
    /// </summary>
    public void SetValueWithoutNotify(bool newValue)
    {
        if (isOn == newValue)
            return;

        GlobalServices.instance.Get<SettingsManager>().SetPref(propertyName, newValue ? 1 : 0);
        UpdateDisplay();
    }

    public void SetValue(bool newValue)
    {
        if (isOn == newValue)
            return;

        GlobalServices.instance.Get<SettingsManager>().SetPref(propertyName, newValue ? 1 : 0);
        OnValueChanged?.Invoke(newValue);
        UpdateDisplay();
    }

    public void Toggle()
    {
        SetValue(!isOn);
    }

    public void UpdateDisplay()
    {
        // Each of the flags set in the Inspector chooses which of sprite, colour and text get
        // swapped.
        if (isOn)
        {
            if (setSprite)
                bgImg.sprite = onSprite;
            if (setColor)
                bgImg.color = onColor;
            if (setMsg)
                msgText.text = onMsg;
        }
        else
        {
            if (setSprite)
                bgImg.sprite = offSprite;
            if (setColor)
                bgImg.color = offColor;
            if (setMsg)
                msgText.text = offMsg;
        }
    }
}

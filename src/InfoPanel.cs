/*
 * Single shared panel that shows one InfoPanelEntry's title, description, actions, sprite and
 * title color, and remembers which entry it is showing so that only that entry can hide it again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InfoPanel : MonoBehaviour, IService
{
    [SerializeField] private GameObject infoHolder;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI descText;
    [SerializeField] private TextMeshProUGUI availableActionsText;
    [SerializeField] private Image image;
    [SerializeField] private Color defaultColor;

    public InfoPanelEntry currentEntry { get; private set; }

    public void Awake()
    {
        ServiceLocator.instance.Add(this);
    }

    public void Clear()
    {
        infoHolder.SetActive(false);
        currentEntry = null;
    }

    /// <summary>
    /// Clears from any other entry are ignored, so leaving an older entry cannot hide one shown
    /// after it.
    /// </summary>
    public void Clear(InfoPanelEntry entry)
    {
        if (currentEntry == entry)
            Clear();
    }

    public void Display(InfoPanelEntry entry, string overrideActionText = null)
    {
        infoHolder.SetActive(true);
        currentEntry = entry;

        titleText.text = entry.data.title;
        descText.text = entry.data.desc;

        availableActionsText.text = string.IsNullOrEmpty(overrideActionText) ? entry.data.availableActions : overrideActionText;

        // The sprite is converted to bool by Unity, so the image hides when the data has no
        // sprite.
        image.gameObject.SetActive(entry.data.sprite);
        image.sprite = entry.data.sprite;

        // A null color falls back to the inspector default.
        titleText.color = entry.data.color ?? defaultColor;
    }
}

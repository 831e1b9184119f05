/*
 * Hooks a UI element's EventTrigger so that hovering or selecting it sends its InfoPanelData to
 * the shared InfoPanel, and leaving it asks the panel to clear. Data comes either from fixed
 * inspector values or from an IHasInfoPanelData source, which is read again on every show so the
 * panel reflects its current state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary> Script to display information on the infocenter's InfoPanel </summary>
[RequireComponent(typeof(EventTrigger))]
public class InfoPanelEntry : MonoBehaviour
{
    [Header("Custom Values")]
    public InfoPanelData data;

    [Header("or Data Source")]
    public MonoBehaviour dataSourceGO;
    public IHasInfoPanelData dataSource;
    [Space]
    public string overrideActionText;

    protected virtual void Start()
    {
        // Unity does not serialize interface fields, so the source is assigned through this
        // MonoBehaviour field and cast here; components that do not implement the interface are
        // ignored.
        if (dataSourceGO is IHasInfoPanelData source)
            this.dataSource = source;

        EventTrigger.Entry pointerEntryEnter = new EventTrigger.Entry();
        pointerEntryEnter.eventID = EventTriggerType.PointerEnter;
        // These listeners are added at runtime next to any inspector triggers, and Select lets
        // keyboard or controller navigation show the info too.
        pointerEntryEnter.callback.AddListener((x) => ShowInfo());
        GetComponent<EventTrigger>().triggers.Add(pointerEntryEnter);

        EventTrigger.Entry pointerEntryExit = new EventTrigger.Entry();
        pointerEntryExit.eventID = EventTriggerType.PointerExit;
        pointerEntryExit.callback.AddListener((x) => HideInfo());
        GetComponent<EventTrigger>().triggers.Add(pointerEntryExit);

        EventTrigger.Entry selectEntry = new EventTrigger.Entry();
        selectEntry.eventID = EventTriggerType.Select;
        selectEntry.callback.AddListener((x) => ShowInfo());
        GetComponent<EventTrigger>().triggers.Add(selectEntry);
    }

    public void ClearData()
    {
        data = default;
        dataSource = null;
    }

    public void SetDataSource(IHasInfoPanelData dataSource)
    {
        this.dataSource = dataSource;
        if (dataSource != null)
            data = dataSource.GetInfoPanelData();

        UpdateDisplay();
    }

    public void SetData(InfoPanelData data)
    {
        this.data = data;
        UpdateDisplay();
    }

    public void UpdateDisplay()
    {
        // Refreshes only when this entry is the one on screen, so updating hidden entries never
        // takes over the panel.
        if (ServiceLocator.instance.Get<InfoPanel>().currentEntry == this)
            ShowInfo();
    }

    public void ShowInfo()
    {
        if (dataSource != null)
        {
            data = dataSource.GetInfoPanelData();
        }
        ServiceLocator.instance.Get<InfoPanel>().Display(this, overrideActionText);
    }

    public void HideInfo()
    {
        ServiceLocator.instance.Get<InfoPanel>().Clear(this);
    }
}

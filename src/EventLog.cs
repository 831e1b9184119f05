using UnityEngine;

public class EventLog : MonoBehaviour, IService
{
    [SerializeField]
    private EventLogEntry logEntryPrefab;

    public void Awake()
    {
        ServiceLocator.instance.Add(this);
    }

    /// <summary>
    /// Adds a new entry to the log. Takes an optional AbstractHasInfo scriptable object to get hover extra data from
    /// </summary>
    public void AddEntry(string msg, AbstractHasInfoSO dataSource = null)
    {
        // Unity's bool conversion also treats a destroyed object as null, so no hover data is
        // fetched from it.
        AddEntry(msg, dataSource ? dataSource.GetInfoPanelData() : (InfoPanelData?)null);
    }

    /// <summary>
    /// Adds entry based on Data directly, not a source
    /// </summary>
    public void AddEntry(string msg, InfoPanelData? data)
    {
        // Whitespace-only messages are dropped here; blank spacer lines come only from AddSpace.
        if (string.IsNullOrWhiteSpace(msg))
        {
            return;
        }

        var logEntry = Instantiate(logEntryPrefab, transform);

        // InfoPanelData? is a nullable struct, so the value must be unwrapped by cast before Init;
        // the null branch casts to pick the AbstractHasInfoSO overload.
        if (data != null)
            logEntry.Init(msg, (InfoPanelData)data);
        else
            logEntry.Init(msg, (AbstractHasInfoSO)null);
    }

    public void AddSpace()
    {
        var logEntry = Instantiate(logEntryPrefab, transform);

        logEntry.Init(string.Empty, (AbstractHasInfoSO)null);
    }

    public void ClearEntries()
    {
        foreach (Transform child in transform)
        {
            // Destroy is deferred to the end of the frame, so removing children while iterating
            // the transform is allowed.
            Destroy(child.gameObject);
        }
    }
}

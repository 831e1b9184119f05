/*
 * One event-log line: it sets the message text and links its info-panel entry either to a data
 * asset or to explicit panel data.
 */
using TMPro;
using UnityEngine;

public class EventLogEntry : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI msgText;
    [SerializeField] private InfoPanelEntry infoPanelEntry;

    public void Init(string msg, AbstractHasInfoSO dataSource = null)
    {
        msgText.text = msg;

        // Without a data source the info entry is hidden instead of being left empty.
        if(dataSource)
        {
            infoPanelEntry.dataSource = dataSource;
        }
        else
        {
            infoPanelEntry.gameObject.SetActive(false);
        }
    }

    public void Init(string msg, InfoPanelData data)
    {
        msgText.text = msg;
        // This overload leaves the info entry's active state unchanged.
        infoPanelEntry.data = data;
    }
}

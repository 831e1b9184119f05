/*
 * Clickable icon: when pressed, it sets the flag tool's icon to this object's info-panel sprite
 * and plays the quiet equip sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FlagIcon : MonoBehaviour
{
    private void Start()
    {
        // The click listener is added in Start and needs an EventTrigger component on the same
        // object.
        var pointerClickEntry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
        pointerClickEntry.callback.AddListener((x) => SetFlagIcon());

        GetComponent<EventTrigger>().triggers.Add(pointerClickEntry);
    }

    private void SetFlagIcon()
    {
        var em = ServiceLocator.instance.Get<EquipmentManager>();

        em.flag.SetFlagIcon(GetComponent<InfoPanelEntry>().data.sprite);
        em.quietEquipSound.PlaySound();
    }
}

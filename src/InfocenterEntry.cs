/*
 * One Infocenter row showing an entity's icon and count. It subscribes to the Minefield's change
 * event in Init and unsubscribes on destroy, and it recomputes counts from the Minefield only when
 * its own entity changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InfocenterEntry : MonoBehaviour
{
    public EntitySO entity { get; private set; }

    public InfoPanelEntry infoPanelEntry;
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Image overlay;
    private int displayedAmount;

    public void Init(EntitySO entity, int amount)
    {
        this.entity = entity;
        icon.sprite = entity.sprite;
        GetComponentInChildren<InfoPanelEntry>().SetDataSource(entity);

        UpdateDisplay(amount, 0);
        ServiceLocator.instance.Get<Minefield>().onEntityChangedOrRevealed += UpdateDisplay;
    }

    public void AddAmount(int amount)
    {
        UpdateDisplay(displayedAmount + amount, 0);
    }

    public void OnDestroy()
    {
        ServiceLocator.instance.Get<Minefield>().onEntityChangedOrRevealed -= UpdateDisplay;
    }

    public void UpdateDisplay(EntitySO changedEntity, Tile changedTile)
    {
        if (changedEntity != entity) return;

        var totalAmount = ServiceLocator.instance.Get<Minefield>().GetEntityCount(entity.entityName);
        var unrevealedAmount = ServiceLocator.instance.Get<Minefield>().GetEntityCount(entity.entityName, true);

        // The revealed count is the total minus the unrevealed count: 5 total with 2 unrevealed
        // shows 3 revealed.
        UpdateDisplay(totalAmount, totalAmount - unrevealedAmount);
    }

    public void UpdateDisplay(int amount, int amountRevealed)
    {
        displayedAmount = amount;

        if (entity.entityType == EntityType.MINE)
            text.text = amount + (amountRevealed > 0 ? $"<color=grey>(-{amountRevealed})</color>" : "");
        else if (entity.entityType == EntityType.STRUCTURE)
            text.text = $"{amountRevealed}/{amount}";

        // The overlay marks the row as done once nothing is left unrevealed, but only while the
        // count text is active.
        overlay.enabled = text.gameObject.activeSelf && amount <= amountRevealed;
    }
}

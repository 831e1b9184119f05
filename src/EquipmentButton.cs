/*
 * UI button for one piece of equipment. On enable it shows the item's sprite, routes clicks to the
 * item's OnClick and redraws whenever the item's values change. UpdateDisplay sets the uses label,
 * visibility, interactivity, cooldown fill and the item's action text. It checks in order:
 * equipped, blocked before the first shot, special conditions, no uses left, then cooldown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentButton : MonoBehaviour
{
    [SerializeField] protected Equipment equipment;
    [SerializeField] protected Button button;
    [SerializeField] protected Image icon;

    [SerializeField] private TextMeshProUGUI usesLeftText;
    [SerializeField] private Image cooldownFill;

    [SerializeField] private bool appearDisabledOnNoUses;

    protected virtual void OnEnable()
    {
        if (icon)
        {
            icon.sprite = equipment.sprite;
        }

        equipment.OnValuesChanged += UpdateDisplay;

        if (button)
        {
            button.onClick.AddListener(equipment.OnClick);
        }
    }

    protected virtual void OnDisable()
    {
        equipment.OnValuesChanged -= UpdateDisplay;

        if (button)
        {
            button.onClick.RemoveListener(equipment.OnClick);
        }
    }

    public virtual void UpdateDisplay()
    {
        if (usesLeftText)
        {
            usesLeftText.text = string.Format("x{0}", equipment.uses);
        }

        // With no uses left the button is hidden and blocks no input, unless
        // appearDisabledOnNoUses keeps it visible; the later checks still disable the button
        // itself.
        GetComponent<CanvasGroup>().alpha = (equipment.uses > 0 || appearDisabledOnNoUses) ? 1 : 0;
        GetComponent<CanvasGroup>().interactable = GetComponent<CanvasGroup>().blocksRaycasts = (equipment.uses > 0 || appearDisabledOnNoUses);

        // The equipped tool cannot be clicked again, and its cooldown fill is left unchanged.
        if (ServiceLocator.instance.Get<EquipmentManager>().activeTool == equipment)
        {
            if (button)
            {
                button.interactable = false;
            }

            equipment.cActionText = "Equipped";
            return;
        }

        // Any blocking reason fills the cooldown overlay completely and disables the button.
        if ((equipment.unavailableTillFirstShot && ServiceLocator.instance.Get<EquipmentManager>().isFirstShot) || 
            (!equipment.CanUseSpecialConditions() || equipment.uses <= 0))
        {
            if (cooldownFill)
            {
                cooldownFill.fillAmount = 1;
            }

            if (button)
            {
                button.interactable = false;
            }

            // The reasons are checked again in priority order so that the action text names the
            // first one that applies.
            if (equipment.unavailableTillFirstShot && ServiceLocator.instance.Get<EquipmentManager>().isFirstShot)
            {
                equipment.cActionText = "Can't be used before first shot";
                return;
            }
            // A subclass's condition text takes precedence over the no-uses message.
            if (!equipment.CanUseSpecialConditions(out string conditionText))
            {
                equipment.cActionText = conditionText;
                return;
            }
            else if (equipment.uses <= 0)
            {
                equipment.cActionText = "No uses left";
                return;
            }
        }
        else
        {
            if (cooldownFill)
            {
                if (equipment.maxCooldown > 0)
                {
                    // The fill shows the fraction of cooldown remaining: cooldown 2 of maximum 4
                    // gives 0.5.
                    cooldownFill.fillAmount = (float)equipment.cooldown / equipment.maxCooldown;
                }
                else
                {
                    // Without a maximum cooldown the fill is either full or empty.
                    cooldownFill.fillAmount = equipment.cooldown > 0 ? 1 : 0;
                }
            }

            if (button)
            {
                button.interactable = equipment.cooldown <= 0;
            }

            // Cooldown at 0 or below shows the normal action text; cooldown 2 shows Ready in 2
            // turns.
            equipment.cActionText = equipment.cooldown <= 0 ? equipment.actionText : string.Format("Ready in {0} turns", equipment.cooldown);
        }
    }
}

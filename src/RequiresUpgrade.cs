/*
 * Activates its GameObject only while GameManager's owned upgrades contain requiredUpgrade. It
 * rechecks in Start and whenever UpgradesService raises UpdateVisibleUpgrades, and fires
 * onBecomeVisible on every check that finds it visible.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class RequiresUpgrade : MonoBehaviour
{
    [SerializeField] private UpgradeSO requiredUpgrade;
    public UnityEvent onBecomeVisible;

    public void Start()
    {
        ServiceLocator.instance.Get<UpgradesService>().UpdateVisibleUpgrades += UpdateVisibility;
        UpdateVisibility();
    }

    /// <summary>
    /// Unsubscribes in OnDestroy rather than OnDisable, so a hidden object still hears the event
    /// and can show itself again.
    /// </summary>
    public void OnDestroy()
    {
        ServiceLocator.instance.Get<UpgradesService>().UpdateVisibleUpgrades -= UpdateVisibility;
    }

    public virtual void UpdateVisibility()
    {
        var visible = GetVisible();
        gameObject.SetActive(visible);
        if (visible)
            onBecomeVisible?.Invoke();
    }

    public virtual bool GetVisible()
    {
        return ServiceLocator.instance.Get<GameManager>().GetOwnedUpgrades().Contains(requiredUpgrade);
    }
}

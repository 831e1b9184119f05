/*
 * Registers with the ServiceLocator in Awake and raises UpdateVisibleUpgrades once in Start, after
 * subscribers had their own Awake to attach.
 */
using UnityEngine;

public class UpgradesService : MonoBehaviour, IService
{
	public System.Action UpdateVisibleUpgrades;
	public void Awake()
	{
		ServiceLocator.instance.Add<UpgradesService>(this);
	}
	private void Start() 
	{
		UpdateVisibleUpgrades?.Invoke();
	}
}

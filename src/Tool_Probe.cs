/*
 * Fires a probe at an unrevealed tile and resolves the consequences in timed phases inside one
 * coroutine. Hypersonic attacks run first and can destroy the probe before anything is revealed.
 * Then the tile is revealed and higher-priority attacks run, followed by the landing effect and
 * the damage verdict. Attacks with negative priority run last, after the verdict. It also manages
 * which probe type is active: a special type stays equipped until it reports no turns left, and
 * then the default type returns.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Tool_Probe : Tool
{
	//The default probe type that the probe switches to every "visit".
	public ProbeType defaultProbeType;
	public Sprite shieldSprite;
	public Color shieldColor;
	public ProbeType activeProbeType { get; private set; }
	public System.Action<ProbeType> OnEquipProbeType;

	private void Awake()
	{
		tileInteractableCondition = (Tile t) => { 
			return !t.IsRevealed(); 
		};
	}
	private void Start()
	{
		SetToDefaultActiveProbeType();
	}
	public void SetToDefaultActiveProbeType()
	{
		EquipProbeType(defaultProbeType, true);
	}
	public bool CanEquipProbeType()
	{
		// A new type can be chosen only while none or the default is active, so a special type
		// cannot be swapped out early.
		return activeProbeType == null || activeProbeType == defaultProbeType;
	}
	public void EquipProbeType(ProbeType probeTypeToEquip, bool ignoreCanEquip = false)
	{
		if (!ignoreCanEquip && !CanEquipProbeType()) { return; }

		UnequipProbeType();

		activeProbeType = probeTypeToEquip;
		// These subscriptions let the tool refresh when the turn count changes and fall back to
		// the default type once none are left. UnequipProbeType removes them, so a replaced type
		// no longer drives this tool.
		probeTypeToEquip.OnTurnsLeftChanged += OnActiveProbeTurnsLeftChanged;
		probeTypeToEquip.OnNoTurnsLeft += SetToDefaultActiveProbeType;
		probeTypeToEquip.Use();
		Debug.Log("Set Probe Type to " + activeProbeType);
		EquipmentManager equipmentManager = ServiceLocator.instance.Get<EquipmentManager>();
		equipmentManager.OnEquipProbeType?.Invoke(probeTypeToEquip);

		OnValuesChanged?.Invoke();
	}
	private void UnequipProbeType()
	{
		if (!activeProbeType) { return; }
		activeProbeType.OnTurnsLeftChanged -= OnActiveProbeTurnsLeftChanged;
		activeProbeType.OnNoTurnsLeft -= SetToDefaultActiveProbeType;
		activeProbeType.OnUnequip();
	}
	private void OnActiveProbeTurnsLeftChanged(int turnsLeft)
	{
		OnValuesChanged?.Invoke();
	}

	public override void UseOnTile(Tile t)
	{
		base.UseOnTile(t);
		// Firing at a flagged tile only removes the flag; no probe is launched.
		if (t.IsFlagged())
		{
			t.ToggleFlag(null);
		}
		else
		{
			StartCoroutine(LaunchProbeCoroutine(t));
		}
	}

	private IEnumerator LaunchProbeCoroutine(Tile t)
	{
		// "Setup": Prepare Services etc and clear the event log
		GameManager gameManager = ServiceLocator.instance.Get<GameManager>();
		Minefield minefield = ServiceLocator.instance.Get<Minefield>();
		EventLog eventLog = ServiceLocator.instance.Get<EventLog>();
		EquipmentManager equipmentManager = ServiceLocator.instance.Get<EquipmentManager>();
		// The resolving flag and a non-interactable minefield block input for the whole coroutine.
		// EndProbeTurn undoes both on every exit path.
		gameManager.isProbeResolving = true;
		minefield.SetInteractable(false);
		eventLog.ClearEntries();
		equipmentManager.SetProbeLocationCursor(t.transform.position);
		bool invincible = false;
		if (equipmentManager.isFirstShot)
		{
			invincible = true;
			eventLog.AddEntry("<color=#3399FF><sprite name=ShieldIcon0001>First shot</color>",
				new InfoPanelData("First Shot Invincibility",
				"The first probe you fire is invincible and guaranteed to land in an open area.",
				"",
				shieldSprite, shieldColor));
		}
		int probeHP = activeProbeType.GetHP();
		int damageTaken = 0;

		// Gather a list of attacking entities.
		List<(Tile, EntityAction)> attacks = minefield.GetAttacks(t, activeProbeType.IsStealth());
		// Sort by priority (higher priority first)
		attacks.Sort((t1, t2) => t2.Item2.priority - t1.Item2.priority);

		// "Action": Perform entity actions that occur when you launch a probe
		List<(Tile, EntityAction)> hypersonicAttacks = attacks.Where(x => x.Item2.isHypersonic).ToList();
		// The sort compares t2 against t1, so priorities 5, 0 and -2 resolve in that order. Each
		// phase below filters this sorted list and keeps that order.
		foreach ((Tile, EntityAction) attack in hypersonicAttacks)
		{
			Tile entityTile = attack.Item1;
			EntityAction entityAction = attack.Item2;
			yield return entityAction.ResolveEntityAction(entityTile, t, x => damageTaken += x);
		}
		// We check for probe death after this phase before any other attacks
		if (damageTaken >= probeHP && !invincible)
		{
			// Example: a 2 HP probe hit for 2 by hypersonic attacks is lost here unless it has
			// first-shot invincibility. The later attacks never run, and PrintDamageResults then
			// reaches LoseProbe.
			eventLog.AddEntry("<color=#FFFFFF><b>~~ SIGNAL LOST ~~</b></color>", new InfoPanelData("Signal Lost",
				"The probe was destroyed before it could reveal any tiles.", "", null, null));
			PrintDamageResults(probeHP, damageTaken, invincible, gameManager, eventLog);
			EndProbeTurn(gameManager, minefield, equipmentManager);
			yield break;
		}

		// Probes are invincible on structures. Handle that here
		t.ChainReveal();
		// Structure invincibility is set only after the hypersonic check, so it protects against
		// the later phases alone.
		if (t.IsStructure())
		{
			invincible = true;
			eventLog.AddEntry("<color=#3399FF><sprite name=ShieldIcon0001>Landing on structure</color>",
				new InfoPanelData("Structure Invincibility",
				"Probes are invincible when landing on a structure.",
				"",
				shieldSprite, shieldColor));
		}

		// Resolve non-negative priority attacks that happen before the probe.
		List<(Tile, EntityAction)> beforeProbeAttacks = attacks.Where(x => x.Item2.priority >= 0 && !x.Item2.isHypersonic).ToList();
		if (beforeProbeAttacks.Count > 0)
		{
			yield return new WaitForSeconds(0.2f);
		}
		foreach ((Tile, EntityAction) attack in beforeProbeAttacks)
		{
			Tile entityTile = attack.Item1;
			EntityAction entityAction = attack.Item2;
			yield return entityAction.ResolveEntityAction(entityTile, t, x => damageTaken += x);
		}

		// Land on tile and see if that killed the probe
		EntityAction landOnEffect = t.GetLandOnTileResult();
		if (landOnEffect != null)
		{
			// The landing effect uses the target tile as both source and target, and its damage
			// adds to the same total.
			yield return landOnEffect.ResolveEntityAction(t, t, x => damageTaken += x);
		}

		// Play sound if nothing happened
		if (beforeProbeAttacks.Count == 0 && landOnEffect == null)
		{
			ServiceLocator.instance.Get<GameManager>().landOnEmptySound.PlaySound();
		}

		// Print event log damage results e.g. Probe destroyed/recovered etc
		PrintDamageResults(probeHP, damageTaken, invincible, gameManager, eventLog);

		// Resolve negative priority attacks that happen after the probe
		List<(Tile, EntityAction)> afterProbeAttacks = attacks.Where(x => x.Item2.priority < 0 && !x.Item2.isHypersonic).ToList();
		if (afterProbeAttacks.Count > 0)
		{
			yield return new WaitForSeconds(0.2f);
		}
		foreach ((Tile, EntityAction) attack in afterProbeAttacks)
		{
			EntityAction entityAction = attack.Item2;
			// These actions get no damage callback and run after PrintDamageResults, so they
			// cannot change whether the probe was lost.
			yield return entityAction.ResolveEntityAction(attack.Item1, t, null);
		}

		// "Resolution": End Probe Turn
		EndProbeTurn(gameManager, minefield, equipmentManager);
	}
	private void EndProbeTurn(GameManager gameManager, Minefield minefield, EquipmentManager equipmentManager)
	{
		// Both the normal path and the signal-lost path end here. The level-complete check uses
		// the unrevealed count after this probe's reveals.
		gameManager.isProbeResolving = false;
		gameManager.CheckLevelComplete(minefield.unrevealedTileCount);
		minefield.SetInteractable(true);
		equipmentManager.EndTurn();
	}
	private void PrintDamageResults(int probeHp, int damageTaken, bool invincible, GameManager gameManager, EventLog eventLog)
	{
		// Damage is survived when the probe is invincible or its HP exceeds the damage: 3 HP with
		// 2 damage is recovered, while 2 HP with 2 damage calls LoseProbe. With no damage, a plain
		// return is logged.
		if (damageTaken > 0)
		{
			if (invincible || probeHp > damageTaken)
			{
				eventLog.AddEntry("<color=#3399FF><b>Probe recovered.</b></color>",
					new InfoPanelData("Probe Recovered",
					"The probe took damage but wasn't destroyed, due to a protective effect. There is no penalty to this.",
					"",
					null, null));
			}
			else
			{
				gameManager.LoseProbe();
			}
		}
		else
		{
			eventLog.AddEntry("<color=green><b>Probe returns.</b></color>");
		}
		eventLog.AddSpace();
	}
}

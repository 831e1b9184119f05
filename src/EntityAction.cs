/*
 * Serializable description of one entity action: range pattern, priority, damage, log messages,
 * animation and sound. IsInRange decides whether the player's tile is affected, taking stealth and
 * hazard view into account. ResolveEntityAction is a coroutine that deals damage, logs the
 * message, plays animation and sound, and lets the origin tile's logic react. It then pauses if an
 * animation played or the logic asked for time.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class EntityAction
{
    private const string normalMessage = "{0} Attacks!";
    private const string normalVagueMessage = "Something Attacks!";

    public RangePattern pattern;

    [Tooltip("Higher values go first. Values below 0 happen after the probe lands, so can't deal damage.")]
    public int priority = 0;

    [Tooltip("Hypersonic attacks can hit and destroy the probe before it reveals any tiles.")]
    public bool isHypersonic = false;

    public bool ignoreStealth;

    [Tooltip("Range value is ignored for infinite-range patterns.")]
    public int range = 1;

    public int damage = 1;

    public bool ignoreVagueMessages = false;
    public bool ignoreHazardView = false;

    [Tooltip("Leave blank for the standard \"Something Attacks!\" message.")]
    public string uniqueVagueMessage = normalVagueMessage;

    [Tooltip("Leave blank for the standard \"(x) Attacks!\" message.")]
    public string uniqueMessage;

    public Transform animationPrefab;

    [Tooltip("If enabled, animation plays centred on this tile. Otherwise, it plays on the player-selected tile.")]
    public AnimationOrigin animationOrigin;

    public SoundClip sound;

    public bool IsInRange(Tile origin, Tile playerTile, bool stealth = false, bool isHazardView = false)
    {
        // Stealth hides the action unless it ignores stealth. Hazard view skips actions that deal
        // no damage or opt out, so damage 0 with isHazardView true returns false even when the
        // tile is in range.
        if ((stealth && !ignoreStealth) || (isHazardView && (damage <= 0 || ignoreHazardView)))
        {
            return false;
        }

        if (ServiceLocator.instance.Get<Minefield>().IsTileInRange(origin, playerTile, pattern, range))
        {
            return true;
        }

        return false;
    }

    public IEnumerator ResolveEntityAction(Tile origin, Tile playerTile, System.Action<int> dealDamage = null)
    {
        // An inactive origin tile does nothing at all: no damage, log entry, animation or sound.
        if (origin.IsActive() == false)
        {
            yield break;
        }

        if (damage > 0)
        {
           // Damage is reported only when it is positive, and a null callback skips it.
           dealDamage?.Invoke(damage);
        }

        ServiceLocator.instance.Get<EventLog>().AddEntry(GetMessage(origin), origin.entitySO);

        bool waitForAnim = false;
        if (HasAttackAnimation())
        {
            PlayAttackAnimation(origin, playerTile);
            waitForAnim = true;
        }

        if (sound)
        {
            sound.PlaySound();
        }

        // The origin's logic runs after the effects so that it can replace the tile's actions. The
        // call sits left of the OR, so it runs even when an animation has already set the flag;
        // either result triggers the 0.5 s wait.
        waitForAnim = origin.OnResolveAction(this) || waitForAnim;

        if (waitForAnim)
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

    public string GetMessage(Tile origin, bool vague = false)
    {
        // Vague text is used only when it is requested and not disabled; an empty
        // uniqueVagueMessage falls back to the default vague text.
        if (vague && !ignoreVagueMessages)
        {
            if (!string.IsNullOrEmpty(uniqueVagueMessage))
            {
                return uniqueVagueMessage;
            }

            return normalVagueMessage;
        }

        // The template receives the origin's fancy name as {0}, so the default gives the name
        // followed by Attacks!.
        return string.Format(string.IsNullOrEmpty(uniqueMessage) ? normalMessage : uniqueMessage, origin.GetFancyName());
    }

    public bool HasAttackAnimation()
    {
        return animationPrefab != null;
    }
    public void PlayAttackAnimation(Tile origin, Tile playerTile)
    {
        if (!HasAttackAnimation())
        {
            return;
        }

        // The animation object is created under the game manager's animation holder.
        var trans = GameObject.Instantiate(animationPrefab, ServiceLocator.instance.Get<GameManager>().GetAnimationHolder());

        switch (animationOrigin)
        {
            case AnimationOrigin.PROBE:
                trans.position = playerTile.transform.position;
                break;

            case AnimationOrigin.ATTACKER:
                trans.position = origin.transform.position;
                break;

            case AnimationOrigin.ATTACKER_IF_REVEALED:
                // An unrevealed attacker's animation plays on the probe tile instead of on the
                // attacker's own tile.
                trans.position = origin.IsRevealed() ? origin.transform.position : playerTile.transform.position;
                break;

            default:
                // Unknown origins are handled like PROBE.
                trans.position = playerTile.transform.position;
                break;
        }
    }
}

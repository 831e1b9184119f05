/*
 * Enumerates three animation origin values, numbered 0 to 2 by declaration order.
 */
using UnityEngine;

public enum AnimationOrigin {
    PROBE,
    ATTACKER_IF_REVEALED,
    ATTACKER
}

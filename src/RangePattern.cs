/*
 * Enumerates range shape kinds; NONE is explicitly -1, so SQUARE starts at 0.
 */
using TELVOZO.Unity.Attributes;
using UnityEngine;
using UnityEngine.Assertions;

public enum RangePattern {
    NONE = -1,
    SQUARE,
    EVERYWHERE,
    CROSS,
    CROSS_INF,
    X,
    X_INF,
    CROSS_X,
    CROSS_X_INF,
    SELF
}

/*
 * Serializable pair of an entity asset and a count, for lists edited in the inspector.
 */
using System;

[Serializable]
public class EntityAmount
{
    public EntitySO entity;
    public int amount;
}
